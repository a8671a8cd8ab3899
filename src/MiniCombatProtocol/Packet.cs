/*
 * Defines the request and acknowledgement messages. Each class returns a fixed Cmd number, which
 * Serialization.ToMemoryStream writes into the frame header, plus a CmdString name. Its Serialize
 * and Deserialize pair writes and reads the fields in one matching order, with no length checks or
 * version markers. Strings go out length-prefixed, Booleans as one byte, enums as Int32, DateTimes
 * through ToBinary and TimeSpans as Int64 ticks.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Zallelor;

namespace MiniCombatProtocol
{
    /// <summary>
    /// Sends only the client's current time, always eight bytes.
    /// </summary>
    public class NewPlayerReq : IPacket
    {
        public DateTime ClientNow { get; set; }

        #region IPacket Members

        public UInt32 Cmd
        {
            // Every packet here returns a different constant, and the command is the header's only
            // field besides the payload length, so a new packet needs a value no other class uses.
            get { return 2738838908u; }
        }

        public string CmdString
        {
            get { return "NewPlayerReq"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(ClientNow.ToBinary());
        }

        public void Deserialize(BinaryReader reader)
        {
            ClientNow = DateTime.FromBinary(reader.ReadInt64());
        }

        #endregion
    }

    /// <summary>
    /// Answers with a one-byte success flag and a Guid string; Guid starts empty so a fresh
    /// instance serializes without setting it.
    /// </summary>
    public class NewPlayerAck : IPacket
    {
        public Boolean Result { get; set; }
        public String Guid { get; set; }

        public NewPlayerAck()
        {
            Guid = string.Empty;
        }

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 375856809u; }
        }

        public string CmdString
        {
            get { return "NewPlayerAck"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Result);
            writer.Write(Guid);
        }

        public void Deserialize(BinaryReader reader)
        {
            Result = reader.ReadBoolean();
            Guid = reader.ReadString();
        }

        #endregion
    }

    /// <summary>
    /// Carries the store enum as Int32 followed by three strings, Guid, Version and ExtraInfo, all
    /// empty by default.
    /// </summary>
    public class LoginReq : IPacket
    {
        public StoreInfo Store { get; set; }
        public String Guid { get; set; }
        public String Version { get; set; }
        public String ExtraInfo { get; set; }

        public LoginReq()
        {
            Guid = string.Empty;
            Version = string.Empty;
            ExtraInfo = string.Empty;
        }

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 1819589311u; }
        }

        public string CmdString
        {
            get { return "LoginReq"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write((Int32)Store);
            writer.Write(Guid);
            writer.Write(Version);
            writer.Write(ExtraInfo);
        }

        /// <summary>
        /// Store comes back through a plain cast, which accepts any Int32, then the three strings
        /// in the order they were written.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            Store = (StoreInfo)reader.ReadInt32();
            Guid = reader.ReadString();
            Version = reader.ReadString();
            ExtraInfo = reader.ReadString();
        }

        #endregion
    }

    /// <summary>
    /// Reports a LoginFailReason as Int32 plus a free-text Detail string.
    /// </summary>
    public class LoginFailAck : IPacket
    {
        public LoginFailReason Result { get; set; }
        public String Detail { get; set; }

        public LoginFailAck()
        {
            Detail = string.Empty;
        }

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 1866687207u; }
        }

        public string CmdString
        {
            get { return "LoginFailAck"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write((Int32)Result);
            writer.Write(Detail);
        }

        public void Deserialize(BinaryReader reader)
        {
            // Casting to the enum does not check the value, so a number with no named member still
            // lands in Result.
            Result = (LoginFailReason)reader.ReadInt32();
            Detail = reader.ReadString();
        }

        #endregion
    }

    /// <summary>
    /// Returns the session key, two durations and the full GameData, which follows in the same
    /// stream after the fixed 20 bytes of key and tick counts.
    /// </summary>
    public class LoginSuccessAck : IPacket
    {
        public Int32 SessionKey { get; set; }
        public TimeSpan Subscription { get; set; }
        public TimeSpan UnitRefresh { get; set; }
        /// <summary>
        /// Data is constructed along with the packet, so both Serialize and Deserialize can call
        /// into it directly.
        /// </summary>
        public GameData Data = new GameData();
        
        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 810154806u; }
        }

        public string CmdString
        {
            get { return "LoginSuccessAck"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(SessionKey);
            // Each TimeSpan travels as a raw Int64 tick count, e.g. one hour is 36,000,000,000
            // ticks.
            writer.Write(Subscription.Ticks);
            writer.Write(UnitRefresh.Ticks);
            Data.Serialize(writer);
        }

        public void Deserialize(BinaryReader reader)
        {
            SessionKey = reader.ReadInt32();
            Subscription = TimeSpan.FromTicks(reader.ReadInt64());
            UnitRefresh = TimeSpan.FromTicks(reader.ReadInt64());
            // GameData is read after the key and both tick counts, mirroring Serialize; it appends
            // into the instance built by the field initializer.
            Data.Deserialize(reader);
            
        }

        #endregion
    }

    /// <summary>
    /// Sends a single Int32 tutorial step, four bytes in all.
    /// </summary>
    public class TutorialReq : IPacket
    {
        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 3323649048u; }
        }

        public string CmdString
        {
            get { return "TutorialReq"; }
        }

        public Int32 Step { get; set; }
        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Step);
        }

        public void Deserialize(BinaryReader reader)
        {
            Step = reader.ReadInt32();
        }

        #endregion
    }

    /// <summary>
    /// Uses the same four-byte Step layout as TutorialReq; only Cmd and CmdString tell the two
    /// apart.
    /// </summary>
    public class TutorialAck : IPacket
    {
        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 1933746125u; }
        }

        public string CmdString
        {
            get { return "TutorialAck"; }
        }
        
        public Int32 Step { get; set; }
        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Step);
        }

        public void Deserialize(BinaryReader reader)
        {
            Step = reader.ReadInt32();
        }

        #endregion
    }

    /// <summary>
    /// Sends one string, the name; it starts empty, so a fresh request writes just a single zero
    /// length byte.
    /// </summary>
    public class NameReq : IPacket
    {
        public NameReq()
        {
            Name = string.Empty;
        }

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 1998233086u; }
        }

        public string CmdString
        {
            get {return "NameReq";}
        }

        public string Name
        {
            get;
            set;
        }
        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Name); 
        }

        public void Deserialize(BinaryReader reader)
        {
            Name = reader.ReadString();
        }

        #endregion
    }
    /// <summary>
    /// Replies with a Boolean Result, the Name string and an Int32 EventId, written and read in
    /// that order.
    /// </summary>
    public class NameAck : IPacket
    {
        public NameAck()
        {
            Name = string.Empty;
        }
        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 3259162155u; }
        }

        public string CmdString
        {
            get {return "NameAck";}
        }

        public bool Result
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }
        public Int32 EventId
        {
            get;
            set;
        }
        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Result);
            writer.Write(Name); 
            writer.Write(EventId);
        }

        public void Deserialize(BinaryReader reader)
        {
            Result = reader.ReadBoolean();
            Name = reader.ReadString();
            EventId = reader.ReadInt32();
        }

        #endregion
    }

    /// <summary>
    /// Sends the nation as Int32 and both decks as count-prefixed Int32 lists, the same list layout
    /// GameData uses for its decks.
    /// </summary>
    public class SaveDeckReq : IPacket
    {
        public Nation Nation { get; set; }
        public List<Int32> DeckUSA = new List<int>();
        public List<Int32> DeckDEU = new List<int>();

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 624224141u; }
        }

        public string CmdString
        {
            get { return "SaveDeckReq"; }
        }

        #endregion

        #region ISerializer Members

        /// <summary>
        /// Nation comes first, then the USA deck, then the DEU deck, e.g. decks of 3 and 0 entries
        /// give 4 + (4 + 12) + 4 = 24 bytes.
        /// </summary>
        public void Serialize(BinaryWriter writer)
        {
            writer.Write((Int32)Nation);

            writer.Write(DeckUSA.Count);
            foreach (var e in DeckUSA)
            {
                writer.Write(e);
            }

            writer.Write(DeckDEU.Count);
            foreach (var e in DeckDEU)
            {
                writer.Write(e);
            }
            
        }

        /// <summary>
        /// Values are appended to DeckUSA and DeckDEU, which start empty on a new packet.
        /// </summary>
        public void Deserialize(BinaryReader reader)
        {
            Nation = (Nation)reader.ReadInt32();

            Int32 deckUSACount = reader.ReadInt32();
            for (Int32 i = 0; i < deckUSACount; ++i)
            {
                Int32 cardKey = reader.ReadInt32();
                DeckUSA.Add(cardKey);
            }

            Int32 deckDEUCount = reader.ReadInt32();
            for (Int32 i = 0; i < deckDEUCount; ++i)
            {
                Int32 cardKey = reader.ReadInt32();
                DeckDEU.Add(cardKey);
            }
        }

        #endregion
    }

    /// <summary>
    /// Carries only a one-byte Boolean Result.
    /// </summary>
    public class SaveDeckAck : IPacket
    {
        public Boolean Result { get; set; }

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 2423039064u; }
        }

        public string CmdString
        {
            get { return "SaveDeckAck"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Result);
        }

        public void Deserialize(BinaryReader reader)
        {
            Result = reader.ReadBoolean();
        }

        #endregion
    }

    /// <summary>
    /// Sends the Guid string followed by the Int32 SessionKey; the string comes first, so a reader
    /// consumes its length prefix and text before reaching the key.
    /// </summary>
    public class AutoRecoveryReq : IPacket
    {
        public String Guid { get; set; }
        public Int32 SessionKey { get; set; }

        public AutoRecoveryReq()
        {
            Guid = string.Empty;
        }

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 2209954881u; }
        }

        public string CmdString
        {
            get { return "AutoRecoveryReq"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Guid);
            writer.Write(SessionKey);
        }

        public void Deserialize(BinaryReader reader)
        {
            Guid = reader.ReadString();
            SessionKey = reader.ReadInt32();
        }

        #endregion
    }

    /// <summary>
    /// Replies with a one-byte Result then the four-byte SessionKey, five bytes in all.
    /// </summary>
    public class AutoRecoveryAck : IPacket
    {
        public Boolean Result { get; set; }
        public Int32 SessionKey { get; set; }

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 920747924u; }
        }

        public string CmdString
        {
            get { return "AutoRecoveryAck"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(Result);
            writer.Write(SessionKey);
        }

        public void Deserialize(BinaryReader reader)
        {
            Result = reader.ReadBoolean();
            SessionKey = reader.ReadInt32();
        }

        #endregion
    }

    /// <summary>
    /// Sends a single MatchType string, empty by default; nothing here limits which values it may
    /// hold.
    /// </summary>
    public class MatchReq : IPacket
    {
        public String MatchType { get; set; }

        public MatchReq()
        {
            MatchType = string.Empty;
        }

        #region IPacket Members

        public UInt32 Cmd
        {
            get { return 444134964u; }
        }

        public string CmdString
        {
            get { return "MatchReq"; }
        }

        #endregion

        #region ISerializer Members

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(MatchType);
        }

        public void Deserialize(BinaryReader reader)
        {
            MatchType = reader.ReadString();
        }

        #endregion
    }
}
