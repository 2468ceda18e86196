/*
 * Builds a lookup table of T records from JSON holding three members: "keys", a list of field
 * names; "sampling_depth", an integer; and "values", an object tree nested that many levels deep
 * whose leaves are arrays of records. CreateInstance parses and checks the document, maps each key
 * to a field of T, and picks a converter by that field's type. It returns null if any step fails.
 * FetchRecords then walks the tree with exactly sampling_depth keys and turns the array it reaches
 * into new T objects. Within each record array, values sit in the same order as "keys".
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace LorveVio
{
    /// <summary>
    /// T must be a reference type with a parameterless constructor because every fetched record is
    /// built with new T() and its fields are then set through reflection on that object.
    /// </summary>
    public sealed class PseudoTable<T> where T : class, new ()
    {
        // 擬似テーブルの値部
        private JsonNode _ValuesRoot;
        // サンプリング深度
        private Int64 _SamplingDepth;
        // 変数のリフレクション情報とコンバータ
        private JsonNodeConvertInfo[] _JsonNodeConvertInfoArray;
        // 変数コンバーター用デリゲート
        private delegate void VariableConverter(System.Object targetObj, FieldInfo fieldInfo, JsonNode jsonNode);

        static Dictionary<string, int> ky;

        // Tが指すデータ構造の型を取得する
        private Type _TargetType = typeof(T);

        /// <summary>
        /// Only the CreateInstance factories construct a table, and they return it only after Read
        /// succeeds, so a caller never holds one whose fields are still unset.
        /// </summary>
        private PseudoTable() { }

        // 変数コンバーター
        private static void Int2Converter(System.Object targetObj, FieldInfo fieldInfo, JsonNode jsonNode)
        {
            // Convert.ChangeType turns whatever numeric object the node holds into the field's
            // exact type, so one converter serves all six integer widths; a value outside the
            // target range throws OverflowException, e.g. 70000 into an Int16 field.
            fieldInfo.SetValue(targetObj, Convert.ChangeType(jsonNode.GetObject(), fieldInfo.FieldType));
        }
        private static void Double2Converter(System.Object targetObj, FieldInfo fieldInfo, JsonNode jsonNode)
        {
            // The same conversion serves Single and Double fields, so a float field receives the
            // node's number narrowed to single precision.
            fieldInfo.SetValue(targetObj, Convert.ChangeType(jsonNode.GetObject(), fieldInfo.FieldType));
        }
        private static void String2Converter(System.Object targetObj, FieldInfo fieldInfo, JsonNode jsonNode)
        {
            // Assigns the node's object as it is, so it must already be a string or null;
            // FieldInfo.SetValue throws ArgumentException on any other type.
            fieldInfo.SetValue(targetObj, jsonNode.GetObject());
        }
        private static void Bool2Converter(System.Object targetObj, FieldInfo fieldInfo, JsonNode jsonNode)
        {
            // Also assigned without conversion, so the node must hold a boxed bool.
            fieldInfo.SetValue(targetObj, jsonNode.GetObject());
        }
        private static void String2EnumConverter(System.Object targetObj, FieldInfo fieldInfo, JsonNode jsonNode)
        {
            // Reads the node as a string and passes it with the field's enum type to
            // GameUtilityS.StringToEnum; the boxed result is what SetValue stores in the enum
            // field.
            System.Object val = GameUtilityS.StringToEnum(fieldInfo.FieldType, jsonNode.Get<string>());
            fieldInfo.SetValue(targetObj, val);
        }

        // 指定されたTextAssetから擬似テーブルを初期化
        public static PseudoTable<T> CreateInstance(TextAsset jsonAsset, string prefix, VariableConverterExtra converterExtra)
        {
            // 擬似テーブル用オブジェクト生成
            PseudoTable<T> pt = new PseudoTable<T>();

            // TextAsset読み込み
            if (false == pt.Read(jsonAsset, prefix, converterExtra))
            {
                // Read has already logged the reason, so callers must treat null as a failed load.
                return null;
            }
            return pt;
        }

        // 指定されたテキストデータから擬似テーブルを初期化
        public static PseudoTable<T> CreateInstance(string jsonText, string prefix, VariableConverterExtra converterExtra)
        {
            // 擬似テーブル用オブジェクト生成
            PseudoTable<T> pt = new PseudoTable<T>();

            // TextAsset読み込み
            if (false == pt.Read(jsonText, prefix, converterExtra))
            {
                return null;
            }
            return pt;
        }

        ~PseudoTable() { }

        // JSONデータ読み込み
        private bool Read(TextAsset jsonAsset, string prefix, VariableConverterExtra converterExtra)
        {
            // Guards the TextAsset overload, which otherwise only forwards jsonAsset.text to the
            // string overload.
            if (null == jsonAsset)
            {
                Debug.LogError("指定されたAssetはTextAssetではありません。");
                return false;
            }

            return Read(jsonAsset.text, prefix, converterExtra);
        }

        // JSONデータ読み込み
        private bool Read(string jsonText, string prefix, VariableConverterExtra converterExtra)
        {
            // json読み込み
            JsonNode root = JsonNode.Parse(jsonText);
            if (null == root)
            {
                Debug.LogError("JSONデータのパースに失敗しました。");
                return false;
            }

            // 辞書キーノード読み込み
            JsonNode keysNode = root["keys"];
            if (null == keysNode)
            {
                Debug.LogError("JSONデータ内にKeys情報が見つかりません。");
                return false;
            }

            // サンプリング深度読み込み
            JsonNode deptokeyNode = root["sampling_depth"];
            if (null == deptokeyNode)
            {
                Debug.LogError("JSONデータ内にSamplingDepth情報が見つかりません。");
                return false;
            }
            // A depth that does not read as an Int64 leaves the nullable without a value and fails
            // the load, so FetchRecords can rely on having a number.
            Int64? depth = deptokeyNode.Get<Int64?>();
            if (!depth.HasValue)
            {
                Debug.LogError("JSONデータ内にSamplingDepth情報が不正です。");
                return false;
            }

            // 値ノード読み込み
            JsonNode valuesNode = root["values"];
            if (null == valuesNode)
            {
                Debug.LogError("JSONデータ内にValues情報が見つかりません。");
                return false;
            }

            // キー情報の展開
            if (false == DeploymentKeys(keysNode, prefix, converterExtra))
            {
                Debug.LogError("JSONデータのKey情報の展開に失敗しました。");
                return false;
            }

            // 読み込んだ情報を格納
            _ValuesRoot = valuesNode;
            _SamplingDepth = depth.Value;

            return true;
        }

        // キー情報を展開する
        private bool DeploymentKeys(JsonNode keysNode, string prefix, VariableConverterExtra converterExtra)
        {
            // JSON側に指定されていたキーの配列分処理する
            int keysCnt = keysNode.Count;
            // Slot i holds the field and converter for keys[i]; DeploymentRecords reads column i
            // of every record with it, so the value arrays must follow the key order.
            _JsonNodeConvertInfoArray = new JsonNodeConvertInfo[keysCnt];
            for (int keyIndex = 0; keyIndex < keysCnt; keyIndex++)
            {
                // JSONから文字列を取得し、接頭文字列を付けてキー文字列とする
                JsonNode keyNode = keysNode[keyIndex];
                // For example, with prefix "_" and key "Level" the field looked up is "_Level"; a
                // null prefix concatenates as an empty string.
                var currentKey = prefix + keyNode.Get<string>();

                // キーに一致する変数がTのpublic変数から見つけられなければ失敗
                FieldInfo fieldInfo = _TargetType.GetField(currentKey, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (null == fieldInfo)
                {
                    Debug.LogError("JSONデータ内キー『" + currentKey + "』が見つかりません。");
                    return false;
                }

                // 見つけた変数がプリミティブ型(及びString、Enum型)でなければ失敗
                var fieldType = fieldInfo.FieldType;
                // String is tested by name because it is not a primitive type; fields of any other
                // class or struct are rejected here.
                if (false == fieldType.IsPrimitive && fieldType.Name != "String" && false == fieldType.IsEnum)
                {
                    Debug.LogError("JSONデータ内キー『" + currentKey + "』はプリミティブ型又はEnum型ではありません。");
                    return false;
                }

                // 適切な変数コンバーターを選択
                VariableConverter converter = null;
                // Chooses by the CLR type name, e.g. a float field is "Single" and gets
                // Double2Converter. Types that passed the check above but are not listed fall to
                // default, which is where enum fields land.
                switch (fieldType.Name)
                {
                    case "Int16":
                    case "Int32":
                    case "Int64":
                    case "UInt16":
                    case "UInt32":
                    case "UInt64":
                        converter = Int2Converter;
                        break;
                    case "Single":
                    case "Double":
                        converter = Double2Converter;
                        break;
                    case "String":
                        converter = String2Converter;
                        break;
                    case "Boolean":
                        converter = Bool2Converter;
                        break;
                    default:
                        converter = String2EnumConverter;
                        break;
                }

                // キー情報を格納
                JsonNodeConvertInfo jsonNodeConvertInfo;
                jsonNodeConvertInfo = new JsonNodeConvertInfo();
                // The same converterExtra callback, possibly null, is attached to every key.
                jsonNodeConvertInfo.SetVariables(fieldInfo, converter, converterExtra);
                _JsonNodeConvertInfoArray[keyIndex] = jsonNodeConvertInfo;
            }

            return true;
        }

        // JsonNodeの値ノードをクラス型に従ってデシリアライズ
        private T[] DeploymentRecords(JsonNode node)
        {
            // node is the array FetchRecords reached; each element is one record, itself an array
            // indexed by key position, so record r, column k goes to the field of keys[k]. An
            // empty array yields an empty T[].
            int keysCnt = _JsonNodeConvertInfoArray.Length;
            int nodesCnt = node.Count;
            T[] returnRecords = new T[nodesCnt];

            for (int recordIndex = 0; recordIndex < nodesCnt; recordIndex++)
            {
                var currentRecord = new T();
                // The converters take System.Object; since T is a class this is the same object,
                // not a copy, so their SetValue calls land on currentRecord.
                object currentRecordBoxing = currentRecord;

                JsonNode currentNode = node[recordIndex];

                for (int keyIndex = 0; keyIndex < keysCnt; keyIndex++)
                {
                    // Despite its name, true means the default converter still runs; with no
                    // callback it stays true.
                    var needSkip = true;

                    // 追加処理があれば実行
                    if (null != _JsonNodeConvertInfoArray[keyIndex]._VariableConverterExtra)
                    {
                        // The callback sees the typed record, the field and the raw value node;
                        // returning false keeps whatever it wrote and skips the default conversion
                        // for that field only.
                        needSkip = _JsonNodeConvertInfoArray[keyIndex]._VariableConverterExtra(currentRecord, _JsonNodeConvertInfoArray[keyIndex]._FieldInfo, currentNode[keyIndex]);
                    }
                    if(!needSkip)
                    {
                        continue;
                    }

                    // Keyに基づいて変数コンバータを呼び出し、値をセットする
                    _JsonNodeConvertInfoArray[keyIndex]._VariableConverter(currentRecordBoxing, _JsonNodeConvertInfoArray[keyIndex]._FieldInfo, currentNode[keyIndex]);
                }

                // The as-cast gives back that same reference.
                returnRecords[recordIndex] = currentRecordBoxing as T;
            }

            return returnRecords;
        }

        // 擬似テーブルから値を取得
        public T[] FetchRecords(params System.Object[] samplingKeys)
        {
            // The number of keys passed must equal sampling_depth exactly; fewer or more returns
            // null after logging.
            int keysCnt = samplingKeys.Length;

            if (_SamplingDepth != keysCnt)
            {
                Debug.LogError("指定されたサンプリングキーの数が不正です。(" + _SamplingDepth + ">=" + keysCnt + ")");
                return null;
            }

            JsonNode n = _ValuesRoot;

            // Each key is turned into a string and used as a member name one level down, e.g.
            // depth 2 with FetchRecords(3, "Hard") reaches values["3"]["Hard"]; a missing level
            // returns null rather than an empty array.
            for (int i = 0; i < keysCnt; i++)
            {
                n = n[samplingKeys[i].ToString()];
                if (n == null)
                {
                    return null;
                }
            }

            // Records are rebuilt from the JSON on every call, so each call returns fresh objects
            // the caller may change freely.
            return DeploymentRecords(n);
        }

        // JsonNodeとクラスメンバー情報のペアを扱う構造体
        private struct JsonNodeConvertInfo
        {
            // クラスメンバー情報
            public FieldInfo _FieldInfo;
            // 値を変換してフィールドを設定する為のデリゲート
            public VariableConverter _VariableConverter;
            // 各レコードに適用する追加処理のデリゲート
            public VariableConverterExtra _VariableConverterExtra;

            public void SetVariables(FieldInfo fieldInfo, VariableConverter variableConverter,VariableConverterExtra variableConverterExtra)
            {
                this._FieldInfo = fieldInfo;
                this._VariableConverter = variableConverter;
                this._VariableConverterExtra = variableConverterExtra;
            }
        }

        /// <summary>
        /// Hook given to CreateInstance; it receives each record typed as T, so it can set the
        /// field itself, and its result decides whether the built-in converter runs after it.
        /// </summary>
        public delegate bool VariableConverterExtra(T targetObj, FieldInfo fieldInfo, JsonNode jsonNode);

    }
}
