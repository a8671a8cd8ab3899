/*
 * Describes one match participant, with id, name, level, rating, nation and a deck of full Card
 * records, and writes it as a binary record whose field order Serialize and Deserialize must
 * share.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using Zallelor;

namespace MiniCombatProtocol
{
    public class MatchPlayer : ISerializer
    {
        public Int64 DbId { get; set; }
        public String Name { get; set; }
        public Int32 Level { get; set; }
        public Int32 Elo { get; set; }
        public Nation Nation { get; set; }
        public List<Card> Deck = new List<Card>();

        public MatchPlayer()
        {
            Name = string.Empty;
        }

        public void Serialize(BinaryWriter writer)
        {
            writer.Write(DbId);
            writer.Write(Name);
            writer.Write(Level);
            writer.Write(Elo);
            writer.Write((Int32)Nation);

            // The deck goes out as an Int32 count then each card's six bytes with no separate key,
            // e.g. eight cards take 4 + 8 × 6 = 52 bytes.
            writer.Write(Deck.Count);
            foreach(var e in Deck)
            {
                e.Serialize(writer);
            }
        }

        public void Deserialize(BinaryReader reader)
        {
            DbId = reader.ReadInt64();
            Name = reader.ReadString();
            Level = reader.ReadInt32();
            Elo = reader.ReadInt32();
            Nation = (Nation)reader.ReadInt32();

            // Cards are appended to Deck, which starts empty on a new instance.
            Int32 deckCount = reader.ReadInt32();
            for (Int32 i = 0; i < deckCount; ++i)
            {
                Card card = new Card();
                card.Deserialize(reader);
                Deck.Add(card);
            }
        }
    }
}
