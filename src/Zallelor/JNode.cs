/*
 * Parses JSON text into a tree of JNode values and writes such a tree back out as indented JSON.
 * LoadFromString converts the text to UTF-8 bytes. Tokenize splits those bytes into delimiter,
 * string-content and bare-word tokens in the static Token_ list. BuildTree then walks the tokens
 * with the static NodeStack_ of open containers, attaching each new node to the container on top.
 * Both static lists are shared by every parse and cleared at its start. Callers read the result
 * with GetNode paths or the item accessors, edit it with AddToObject, AddToArray and Remove, and
 * serialize it through Traversal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Zallelor {
  /// <summary>
  /// Each node holds one JSON value, and only the fields for its Type_ are meaningful; Object_ and
  /// Array_ are created on every node but filled only for kObject and kArray.
  /// </summary>
  public class JNode {
    public enum Type {
      kNull = 0,
      kString = 1,
      kNumber = 2,
      kBool = 3,
      kObject = 4,
      kArray = 5,
    };

    private Type Type_;
    private Dictionary<string, JNode> Object_ = new Dictionary<string, JNode>();
    private List<JNode> Array_ = new List<JNode>();
    private string StringValue_;
    private double NumberValue_;
    private bool BoolValue_;
    /// <summary>
    /// The container this node was last added to, or null for a root; Remove uses it to unlink the
    /// node.
    /// </summary>
    private JNode Parent_;


    /// <summary>
    /// The number exactly as it appeared in the parsed input, written back verbatim by Traversal so
    /// saving keeps forms such as 1.50 or 1e3.
    /// </summary>
    private string NumberValueString_;


    private static List<string> Token_ = new List<string>();
    private static Dictionary<string, int> TokenPos_ = new Dictionary<string, int>();
    /// <summary>
    /// JNodeCount_ counts nodes created but not yet Destroyed, while JNodeCount2_ counts nodes
    /// created but not yet finalized by the garbage collector.
    /// </summary>
    private static int JNodeCount_;
    private static int JNodeCount2_;
    /// <summary>
    /// Containers still open during BuildTree; the last element is the top of the stack.
    /// </summary>
    private static List<JNode> NodeStack_ = new List<JNode>();



    private JNode(Type type) {
      Type_ = type;
      ++JNodeCount_;
      ++JNodeCount2_;
    }

    private JNode(string value) {
      Type_ = Type.kString;
      StringValue_ = value;
      ++JNodeCount_;
      ++JNodeCount2_;
    }

    private JNode(double value) {
      Type_ = Type.kNumber;
      NumberValue_ = value;
      ++JNodeCount_;
      ++JNodeCount2_;
    }

    private JNode(bool value) {
      Type_ = Type.kBool;
      BoolValue_ = value;
      ++JNodeCount_;
      ++JNodeCount2_;
    }

    private JNode() {
      Type_ = Type.kNull;
      ++JNodeCount_;
      ++JNodeCount2_;
    }

    /// <summary>
    ///   JSON을 불러옴
    /// </summary>
    public static JNode Load(string filePath) {
      // Reads the whole file at once, and I/O exceptions from File.ReadAllText propagate to the
      // caller.
      string result = File.ReadAllText(filePath);
      JNode node = LoadFromString(result);
      return node;
    }

    /// <summary>
    ///   JSON 문자열을 JNode로 변환함
    /// </summary>
    public static JNode LoadFromString(string jsonStr) {
      // The shared static buffers are emptied first so that tokens and open containers from an
      // earlier parse never carry into this one.
      Token_.Clear();
      TokenPos_.Clear();
      NodeStack_.Clear();
      // Tokenizing bytes works on non-ASCII text because every delimiter and whitespace byte is
      // ASCII, and no byte of a multi-byte UTF-8 sequence is below 0x80.
      byte[] buf = Encoding.UTF8.GetBytes(jsonStr);
      Tokenize(buf, buf.Length, ref Token_, ref TokenPos_);
      JNode node = BuildTree();
      return node;
    }

    /// <summary>
    ///   노드를 JSON 파일로 저장
    /// </summary>
    public static bool Save(string filePath, JNode node) {
      var buf = new StringBuilder();
      SaveToString(buf, node);
      // Overwrites any existing file; the method always returns true, and write failures surface
      // as exceptions.
      File.WriteAllText(filePath, buf.ToString());
      return true;
    }

    /// <summary>
    ///   노드를 JSON 문자열로 변환
    /// </summary>
    public static bool SaveToString(StringBuilder buf, JNode node) {
      Traversal(node, 0, false, buf);
      return true;
    }


    /// <summary>
    ///   노드 삭제
    /// </summary>
    public static void Remove(JNode node) {
      // A root node has no parent, so only its subtree is destroyed.
      if (node.Parent_ != null) {
        JNode parent = node.Parent_;

        // 내 부모에서 나를 삭제
        switch (parent.Type_) {
          case Type.kObject:
            foreach (KeyValuePair<string, JNode> pair in parent.Object_) {
              if (pair.Value == node) {
                parent.Object_.Remove(pair.Key);
                // Leaving the loop right after Remove is required, because continuing to enumerate
                // a Dictionary after changing it throws InvalidOperationException.
                break;
              }
            }
            break;

          case Type.kArray:
            for (int i = 0; i < parent.Array_.Count; ++i) {
              if (parent.Array_[i] == node) {
                parent.Array_.RemoveAt(i);
                break;
              }
            }
            break;
        }
      }
      // Destroy empties the node's containers recursively but leaves its scalar values and Parent_
      // as they are.
      node.Destroy();
    }

    /// <summary>
    ///   노드 내부 값을 읽음
    /// </summary>
    public int GetIntValue() { return (int)NumberValue_; }

    public double GetDoubleValue() { return NumberValue_; }

    public bool GetBoolValue() { return BoolValue_; }

    public string GetStringValue() { return StringValue_; }

    public long GetFileSize() {
      // The unit is the second-to-last character. For "10KB" that is 'K', the text before 'K' is
      // "10", and the result is 10 * 1024 = 10240; "5MB" gives 5 * 1048576 = 5242880. A string
      // shorter than two characters throws IndexOutOfRangeException.
      char compareType = StringValue_.ToCharArray()[StringValue_.Length - 2];
      switch (compareType) {
        case 'K':
          string[] split_K = StringValue_.Split('K');
          return Convert.ToInt64(split_K[0]) * 1024;
        case 'M':
          string[] split_M = StringValue_.Split('M');
          return Convert.ToInt64(split_M[0]) * 1024 * 1024;
        case 'G':
          string[] split_G = StringValue_.Split('G');
          return Convert.ToInt64(split_G[0]) * 1024 * 1024 * 1024;
        default:
          throw new Exception("Invalid GetFileSize() format");
      }
    }

    public Color GetColor() {
      Color color;
      // Accepts HTML color forms such as "#FF0000" or "red".
      ColorUtility.TryParseHtmlString(StringValue_, out color);
      return color;
    }

    /// <summary>
    ///   자식 노드 찾기
    /// </summary>
    public JNode GetNode(string path) {
      char[] delim = { '/' };
      string[] token = path.Split(delim);
      JNode node = this;

      // Empty segments are dropped, so "/a//0/" walks the same way as "a/0", and an empty path
      // returns this node.
      List<string> search = new List<string>();
      foreach (string s in token) {
        if (s.Length > 0) {
          search.Add(s);
        }
      }

      for (int i = 0; i < search.Count; ++i) {
        if (search[i].Length <= 0)
          continue;

        switch (node.Type_) {
          case Type.kObject:
            if (node.Object_.ContainsKey(search[i]) == false) {
              // 객체 안에 원하는 key값이 없음
              return null;
            }
            node = node.Object_[search[i]];
            break;

          case Type.kArray:
            try {
              // A negative index passes the Count check, but the indexer then throws and the catch
              // returns null, just as it does for a non-numeric segment.
              int index = int.Parse(search[i]);
              if (node.Array_.Count <= index) {
                // 배열에 허용된 인덱스 범위를 벗어남
                return null;
              }
              node = node.Array_[index];
            }
            catch (Exception) {
              // 숫자 파싱 실패 때문에 발생
              return null;
            }
            break;
          default:
            // 겁색을 지속할 자식 인스턴스가 stringvalue이거나 boolean, number, null 타입이라면
            return null;
        }
      }
      return node;
    }

    /// <summary>
    ///   타입 종류 읽기
    /// </summary>
    public Type GetType() { return Type_; }

    /// <summary>
    ///   객체의 맴버 개수 읽기
    /// </summary>
    public int GetObjectSize() { return (Object_.Count); }

    /// <summary>
    ///   배열의 원소 개수 읽기
    /// </summary>
    public int GetArraySize() {
      return (Array_.Count);
    }

    /// <summary>
    ///   객체의 다음 항목을 읽음
    /// </summary>
    public JNode GetObjectNextItem(ref string prevKey) {
      // Each call copies the keys, so walking an object of n members this way costs O(n²). The
      // walk relies on the dictionary's enumeration order staying the same between calls. Start
      // with an empty prevKey and loop until null is returned; prevKey must not be null.
      List<string> keys = new List<string>(Object_.Keys);

      int curIndex = -1;
      if (prevKey.Length <= 0) {
        if (0 < keys.Count) {
          curIndex = 0;
        }
      } else {
        for (int i = 0; i < keys.Count; ++i) {
          if (prevKey == keys[i]) {
            if (i < keys.Count - 1) {
              curIndex = i + 1;
            }
            break;
          }
        }
      }
      // Reached when the object is empty, when prevKey was the last key, or when prevKey is not a
      // key of this object; prevKey is reset so the next call starts over.
      if (curIndex == -1) {
        prevKey = string.Empty;
        return null;
      }

      prevKey = keys[curIndex];
      return (Object_[prevKey]);
    }

    /// <summary>
    ///   배열의 index번째 원소 읽음
    /// </summary>
    public JNode GetArrayItem(int index) {
      // An index past the end returns null, but a negative index reaches the indexer and throws
      // ArgumentOutOfRangeException.
      if (Array_.Count <= index) {
        return null;
      }
      return (Array_[index]);
    }

    /// <summary>
    ///   객체에 노드 추가
    /// </summary>
    public bool AddToObject(string key, JNode node) {
      if (Type_ != Type.kObject) {
        return false;
      }
      // 이미 있으면 제거
      if (Object_.ContainsKey(key)) {
        // A replaced node is only dropped from the dictionary: it is not destroyed, and its
        // Parent_ still refers to this object.
        Object_.Remove(key);
      }
      // The node is not removed from any earlier parent, so adding a node that already belongs
      // elsewhere leaves it in both containers, with Parent_ pointing here.
      node.Parent_ = this;
      Object_.Add(key, node);
      return true;
    }

    /// <summary>
    ///   배열에 노드 추가
    /// </summary>
    public bool AddToArray(JNode node) {
      if (Type_ != Type.kArray) {
        return false;
      }
      node.Parent_ = this;
      Array_.Add(node);
      return true;
    }

    /// <summary>
    /// Runs when the garbage collector finalizes the node, independently of whether Destroy was
    /// called.
    /// </summary>
    ~JNode() {
      --JNodeCount2_;
    }
    private void Destroy() {
      // Children are destroyed depth first, before this node's count is taken off JNodeCount_.
      Clear(this);
      --JNodeCount_;
    }

    /// <summary>
    /// Works on the given node rather than on this; scalar nodes fall through unchanged.
    /// </summary>
    private void Clear(JNode node) {
      switch (node.Type_) {
        case Type.kObject:
          foreach (KeyValuePair<string, JNode> pair in node.Object_) {
            pair.Value.Destroy();
          }
          node.Object_.Clear();
          break;

        case Type.kArray:
          foreach (JNode n in node.Array_) {
            n.Destroy();
          }
          node.Array_.Clear();
          break;
      }
    }

    private string GetNumberValueString() { return NumberValueString_; }

    private static void PushNode(JNode node) {
      NodeStack_.Add(node);
    }

    private static JNode PopNode() {
      // An unbalanced closing bracket pops an empty stack, which throws
      // ArgumentOutOfRangeException.
      JNode node = NodeStack_[NodeStack_.Count-1];
      NodeStack_.RemoveAt(NodeStack_.Count - 1);
      return node;
    }

    /// <summary>
    /// reverseIndex counts down from the top, with 0 being the innermost open container; past the
    /// stack depth the method returns null, which BuildTree reads as top level.
    /// </summary>
    private static JNode GetNode(int reverseIndex) {
      if (NodeStack_.Count <= reverseIndex)
        return null;
      return NodeStack_[NodeStack_.Count - 1 - reverseIndex];
    }

    private static JNode GetCurrentNode() {
      return GetNode(0); // Stack's top
    }

    private static void Traversal(JNode node, int depth, bool isValue, StringBuilder result) {
      // isValue is true for an object member's value, which follows its key on the same line and
      // so takes no indentation.
      if (isValue == false) {
        for (int j = 0; j < depth; ++j) {
          result.Append(" ");
        }
      }

      switch (node.Type_) {
        case Type.kNull:
          result.Append("null");
          break;

        case Type.kString:
          // Strings are written as stored, so escapes kept raw by the tokenizer come out
          // unchanged.
          result.AppendFormat("\"{0}\"", node.GetStringValue());
          break;

        case Type.kNumber:
          // Every number node is created in BuildTree, which always sets this text.
          result.AppendFormat("{0}", node.GetNumberValueString());
          break;

        case Type.kBool:
          if (node.GetBoolValue()) {
            result.Append("true");
          }
          else {
            result.Append("false");
          }
          break;

        case Type.kObject:
          result.Append("{\n");
          // c counts down so that a separator follows every member except the last; an empty
          // object prints "{", a blank line and "}".
          int c = node.Object_.Count;
          foreach (KeyValuePair<string, JNode> pair in node.Object_) {
            for (int j = 0; j < depth + 1; ++j) {
              result.Append(" ");
            }

            result.AppendFormat("\"{0}\": ", pair.Key);
            Traversal(pair.Value, depth + 1, true, result);
            if (1 < c) {
              --c;
              result.Append(",\n");
            }
          }
          result.Append("\n");
          for (int j = 0; j < depth; ++j) {
            result.Append(" ");
          }
          result.Append("}");
          break;

        case Type.kArray:
          result.Append("[\n");
          for (int i = 0; i < node.Array_.Count; ++i) {
            Traversal(node.Array_[i], depth + 1, false, result);
            if (i < node.Array_.Count - 1) {
              result.Append(",\n");
            }
          }
          result.Append("\n");
          for (int j = 0; j < depth; ++j) {
            result.Append(" ");
          }
          result.Append("]");
          break;
      }
    }

    /// <summary>
    /// Returns the byte itself for a structural character and 0 otherwise; 0 can mean "not a
    /// delimiter" because NUL is not one of them.
    /// </summary>
    private static byte IsDelimiter(byte c) {
      if (c == '[' || c == ']' || c == '{' || c == '}' || c == ',' || c == ':' || c == '\"') {
        return c;
      }
      return 0;
    }

    private static void Tokenize(byte[] buf, int len, ref List<string> token, ref Dictionary<string, int> tokenPos) {
      int lastTokenPos = 0;
      string t;
      int size;
      bool bString = false;
      for (int i = 0; i < len; ++i) {
        byte c = buf[i];
        if (c == '\r' || c == '\n' || c == '\t' || c == ' ') {
          // Inside a string, a whitespace byte falls through, fails the delimiter test, and so
          // stays part of the string text.
          if (bString == false) {
            size = i - lastTokenPos;
            if (0 < size) {
              byte[] tmp = new byte[size];
              Buffer.BlockCopy(buf, lastTokenPos, tmp, 0, size);
              t = Encoding.UTF8.GetString(tmp);
              token.Add(t);
            }

            // Outside strings, whitespace ends a pending bare word such as a number or true, and
            // the next token starts after it.
            lastTokenPos = i + 1;
            continue;
          }
        }

        if (IsDelimiter(c) != 0) {
          // Inside a string only a closing quote ends it, so brackets, commas, colons and a quote
          // escaped by an odd run of backslashes stay in the text, escape included.
          if (bString) {
            int slashes = 0;
            // The loop stops before the start of the buffer because string mode began at an
            // opening quote, which is not a backslash. In a"b\"c the inner quote has one backslash
            // before it (odd) and stays text; in b\\" the quote has two (even) and closes the
            // string.
            while (buf[i - 1 - slashes] == '\\') {
              ++slashes;
            }
            if (c != '\"' || slashes % 2 == 1) {
              continue;
            }
          }
          size = i - lastTokenPos;
          if (0 < size) {
            byte[] tmp = new byte[size];
            Buffer.BlockCopy(buf, lastTokenPos, tmp, 0, size);
            t = Encoding.UTF8.GetString(tmp);
            token.Add(t);
          }

          // Each delimiter becomes its own one-character token, so {"a": [1, true]} yields the
          // tokens { " a " : [ 1 , true ] }.
          byte[] delimiter = new byte[1];
          delimiter[0] = c;
          t = Encoding.UTF8.GetString(delimiter);
          token.Add(t);
          lastTokenPos = i + 1;
          // Quote tokens toggle string mode.
          if (c == '\"') {
            bString = !bString;
          }
        }
      }

      // Flushes a trailing bare word, such as a top-level 42, that no whitespace or delimiter
      // follows.
      size = len - lastTokenPos;
      if (0 < size) {
        byte[] tmp = new byte[size];
        Buffer.BlockCopy(buf, lastTokenPos, tmp, 0, size);
        t = Encoding.UTF8.GetString(tmp);
        token.Add(t);
      }
    }

    private static JNode BuildTree() {
      string key = "";
      string prevToken = "";
      // A node created while no container is open becomes the result, so a top-level scalar is
      // returned as it is, and if several top-level values appear the last one wins.
      JNode firstNode = null;

      for (int i = 0; i < Token_.Count; ++i) {
        if (Token_[i] == "[") {
          JNode node = GetCurrentNode();
          JNode arrayNode = new JNode(Type.kArray);
          if (node == null) {
            // new
            firstNode = arrayNode;
          }
          else {
            switch (node.Type_) {
              case Type.kObject:
                // A container inside an object takes the key set by the preceding colon, and the
                // key is then cleared for the next member.
                node.AddToObject(key, arrayNode);
                key = string.Empty;
                break;
              case Type.kArray:
                node.AddToArray(arrayNode);
                break;
            }
          }
          PushNode(arrayNode);
        }
        else if (Token_[i] == "]") {
          // The finished container stays attached to its parent, so popping only changes where
          // later values go.
          PopNode();
        }
        else if (Token_[i] == "{") {
          JNode node = GetCurrentNode();
          JNode objectNode = new JNode(Type.kObject);
          if (node == null) {
            // new
            firstNode = objectNode;
          }
          else {
            switch (node.Type_) {
              case Type.kObject:
                node.AddToObject(key, objectNode);
                key = string.Empty;
                break;
              case Type.kArray:
                node.AddToArray(objectNode);
                break;
            }
          }

          PushNode(objectNode);
        }
        else if (Token_[i] == "}") {
          PopNode();
        }
        else if (Token_[i] == ",") {
        }
        else if (Token_[i] == ":") {
          // The string just before the colon, which the quote branch saved in prevToken, becomes
          // the pending key.
          key = prevToken;
          prevToken = string.Empty;
        }
        else if (Token_[i] == "\"") {
          string v = string.Empty;
          // Moves onto the content token. For "" the next token is already the closing quote, so v
          // stays empty and i stays on that quote; otherwise i ends on the closing quote. In both
          // cases the loop's ++i steps past it.
          ++i;
          if (Token_[i] != "\"") {
            v = Token_[i];
            ++i;
          }

          JNode node = GetCurrentNode();
          JNode valueNode = new JNode(v);
          if (node == null) {
            // new
            firstNode = valueNode;
          }
          else {
            switch (node.Type_) {
              case Type.kObject:
                // Inside an object, a string with no pending key is a member name: it is kept in
                // prevToken for the colon, and its node is discarded.
                if (0 < key.Length) {
                  node.AddToObject(key, valueNode);
                  key = string.Empty;
                }
                else {
                  // key가 없으면 valueNode를 사용하지 않음
                  prevToken = v;
                  // Destroying the discarded node keeps JNodeCount_ balanced.
                  valueNode.Destroy();
                }
                break;
              case Type.kArray:
                node.AddToArray(valueNode);
                break;
            }
          }
        }
        else {
          JNode node = GetCurrentNode();
          JNode valueNode;
          if (Token_[i] == "null") {
            valueNode = new JNode();
          }
          else if (Token_[i] == "true") {
            valueNode = new JNode(true);
          }
          else if (Token_[i] == "false") {
            valueNode = new JNode(false);
          }
          else {
            // Any other bare word is read as an invariant-culture number, so "1.5" parses the same
            // under any locale, and a word such as "nul" throws FormatException.
            valueNode = new JNode(Convert.ToDouble(Token_[i], System.Globalization.CultureInfo.InvariantCulture));
            valueNode.NumberValueString_ = Token_[i];
          }

          if (node == null) {
            // new
            firstNode = valueNode;
          }
          else {
            switch (node.Type_) {
              case Type.kObject:
                node.AddToObject(key, valueNode);
                key = string.Empty;
                break;
              case Type.kArray:
                node.AddToArray(valueNode);
                break;
            }
          }
        }
      }
      return firstNode;
    }
  }
}
