using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

namespace CsvUtil
{

    //--------------------------------------------------------------
    //--------------------------------------------------------------
    //--------------------------------------------------------------
    //--------------------------------------------------------------
    /// <summary>
    /// Csvの読み込み範囲宣言
    /// </summary>
    public struct CsvRect
    {
        /// <summary>
        /// minRowは読み込む最小の行を指す
        /// </summary>
        public int minRow; // 行

        /// <summary>
        /// maxRowは読み込む最大の行を指す
        /// </summary>
        public int maxRow; // 行

        /// <summary>
        /// minColumnは読み込む最小の列を指す
        /// </summary>
        public int minColumn; // 列

        /// <summary>
        /// maxColumnは読み込む最大の列を指す
        /// </summary>
        public int maxColumn; // 列

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="minRow">行の最小値 -1で制限なし</param>
        /// <param name="maxRow">行の最大値 -1で制限なし</param>
        /// <param name="minColumn">列の最小値 -1で制限なし</param>
        /// <param name="maxColumn">列の最大値 -1で制限なし</param>
        public CsvRect(int minRow, int maxRow, int minColumn, int maxColumn)
        {
            // Bounds are zero-based and inclusive, and only exactly -1 turns a bound off.
            // CsvRect(1, 2, 0, 1) keeps the second and third lines and their first two fields. A
            // minRow above maxRow keeps nothing.
            this.minRow = minRow;
            this.maxRow = maxRow;
            this.minColumn = minColumn;
            this.maxColumn = maxColumn;
        }

        /// <summary>
        /// Defaultは制限無しの指定
        /// </summary>
        static public readonly CsvRect Default = new CsvRect(-1, -1, -1, -1);
    }




    //--------------------------------------------------------------
    //--------------------------------------------------------------
    //--------------------------------------------------------------
    //--------------------------------------------------------------
    /// <summary>
    /// Csvの一行分のクラス
    /// </summary>
    public class Record
    {
        /// <summary>
        /// 行の指定
        /// </summary>
        public int row;

        /// <summary>
        /// 列の指定
        /// </summary>
        public Dictionary<int, string> dictionary;

        //-------------------------------------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="row">行数</param>
        public Record(int row)
        {
            // row is the zero-based line number in the whole input, counting skipped lines. Column
            // keys keep their position in the line, so with minColumn 2 the first key is 2.
            this.row = row;
            this.dictionary = new Dictionary<int, string>();
        }

        //-------------------------------------------------------
        /// <summary>
        /// 汎用フォーマットで列に書きこみ
        /// </summary>
        /// <param name="column">指定する列</param>
        /// <param name="text">文字列</param>
        public void Add(int column, string text)
        {
            // Each column can be added only once, because Dictionary.Add throws on a repeated key.
            dictionary.Add(column, text);
        }

        //-------------------------------------------------------
        //-------------------------------------------------------
        /// <summary>
        /// dump文字
        /// </summary>
        public string __dump__
        {
            get
            {
                string s = "__dump__\n";
                s += "---- row:" + row + "\n";
                foreach (KeyValuePair<int, string> entry in dictionary)
                {
                    s += "----+---- key:" + entry.Key + ",value:" + entry.Value + "\n";
                }
                return s;
            }
        }

        //-------------------------------------------------------
        /// <summary>
        /// int型に変換
        /// </summary>
        /// <param name="column">列</param>
        /// <returns>列の値のint型</returns>
        public int GetInt(int column)
        {
            // A column outside the read range throws KeyNotFoundException, because the lookup sits
            // outside the try. Text that fails to parse or overflows int, such as "99999999999",
            // returns 0, which looks the same as a stored 0.
            string s = dictionary[column];
            try
            {
                return int.Parse(s);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        //-------------------------------------------------------
        /// <summary>
        /// float型に変換
        /// </summary>
        /// <param name="column">列</param>
        /// <returns>列の値のfloat型</returns>
        public float GetFloat(int column)
        {
            string s = dictionary[column];
            try
            {
                // float.Parse uses the invariant culture, so a dot is the decimal separator
                // whatever the device settings. Any parse failure gives 0f.
                return float.Parse(s, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return 0f;
            }
        }

        //-------------------------------------------------------
        /// <summary>
        /// string型に変換
        /// </summary>
        /// <param name="column">列</param>
        /// <returns>列の値の文字列</returns>
        public string GetString(int column)
        {
            return dictionary[column];
        }

        //-------------------------------------------------------
        /// <summary>
        /// enum型の変換
        /// </summary>
        /// <typeparam name="T">"Enum"指定型</typeparam>
        /// <param name="column">列</param>
        /// <returns>指定型を返却</returns>
        public T GetEnum<T>(int column) where T : struct
        {
            string s = dictionary[column];
            try
            {
                // Enum.Parse is case-sensitive here. It also accepts a number such as "7" even if
                // no member has that value. Failure gives default(T), the zero value.
                return (T)Enum.Parse(typeof(T), s);
            }
            catch (Exception)
            {
                return default(T);
            }
        }

    }



    //--------------------------------------------------------------
    //--------------------------------------------------------------
    //--------------------------------------------------------------
    //--------------------------------------------------------------
    /// <summary>
    /// CsvReader本体
    /// </summary>
    public class CsvReader
    {
        TextReader reader;
        List<Record> records;
        StringBuilder text;
        CsvRect range;


        //---------------------------------------------------------------------
        /// <summary>
        /// Reader本体のコンストラクター
        ///
        /// <example>
        /// TextReader reader  = new StreamReader(path, Encoding.UTF8);
        /// int startRow       = 2;
        /// CsvReader csvReader = new CsvReader(reader, startRow);
        /// </example> 
        /// 
        /// </summary>
        /// <param name="reader">読みこむファイル指定</param>
        /// <param name="startRow">読みこみ開始地点</param>
        public CsvReader(TextReader reader, int startRow)
        {
            // csvのstartRow行目からすべて取得
            Initialize(reader, new CsvRect(startRow, -1, -1, -1));
        }


        //---------------------------------------------------------------------
        /// <summary>
        /// csvの指定範囲読みこみ
        ///
        /// <example>
        /// TextReader reader  = new StreamReader(path, Encoding.UTF8);
        /// CsvRect range      = new CsvRect(1, 2, 0, 1);
        /// CsvReader csvReader = new CsvReader(reader, range);
        /// </example> 
        /// </summary>
        /// <param name="reader">読みこむファイル指定</param>
        /// <param name="range">csvの範囲指定</param>
        public CsvReader(TextReader reader, CsvRect range)
        {
            // csvの指定範囲の行と列を取得
            Initialize(reader, range);
        }




        //---------------------------------------------------------------------
        /// <summary>
        /// csvをすべて読みこみ
        ///
        /// <example>
        /// TextReader reader  = new StreamReader(path, Encoding.UTF8);
        /// CsvReader csvReader = new CsvReader(reader);
        /// </example> 
        /// </summary>
        /// <param name="reader">読みこむファイル指定</param>
        public CsvReader(TextReader reader)
        {
            // csvからすべて取得
            Initialize(reader, CsvRect.Default);
        }


        //-------------------------------------------------------
        /// <summary>
        /// 読みこんだ値の数を返却
        /// </summary>
        public int Length
        {
            get
            {
                // Counts one record per line in the row range, including lines whose fields all
                // fall outside the column range.
                return records.Count;
            }
        }


        //-------------------------------------------------------
        /// <summary>
        /// csvから取得したレコード
        /// </summary>
        /// <param name="index">取得指定</param>
        /// <returns>指定のレコード</returns>
        public Record GetRecord(int index)
        {
            // index is the position among kept records, not the line number. With startRow 2,
            // index 0 is row 2, the third line. Use Record.row for the line.
            return records[index];
        }


        //-------------------------------------------------------
        /// <summary>
        /// reader初期分解処理
        /// </summary>
        /// <param name="reader">textreaderの指定先</param>
        /// <param name="range">CSVの範囲指定</param>
        void Initialize(TextReader reader, CsvRect range)
        {

            // 読みこむファイル
            this.reader = reader;

            // 読みこみ配列
            records = new List<Record>();

            // 文字列入れ物の用意
            text = new StringBuilder();

            // 切り取り範囲の受け渡し
            this.range = range;

            // 行のループ
            ReadRow();
        }


        //-------------------------------------------------------
        /// <summary>
        /// 現在の行が有効かどうかを判定
        /// </summary>
        /// <param name="row">行数</param>
        /// <returns>trueなら有効</returns>
        bool IsValidRow(int row)
        {
            bool b = true;
            if (row < range.minRow && range.minRow != -1)
            {
                b = false;
            }
            if (row > range.maxRow && range.maxRow != -1)
            {
                b = false;
            }
            return b;
        }


        //-------------------------------------------------------
        /// <summary>
        /// 現在の列が有効かどうかを判定
        /// </summary>
        /// <param name="column">列数</param>
        /// <returns>trueなら有効</returns>
        bool IsValidColumn(int column)
        {
            bool b = true;
            if (column < range.minColumn && range.minColumn != -1)
            {
                b = false;
            }
            if (column > range.maxColumn && range.maxColumn != -1)
            {
                b = false;
            }
            return b;
        }


        //-------------------------------------------------------
        /// <summary>
        /// 行の処理
        /// </summary>
        void ReadRow()
        {
            // 行数
            int row = 0;

            // reader読みこみ
            string s = string.Empty;
            // row advances for every line, kept or not, and reading goes on to the end of input
            // even past maxRow. The reader is left at its end and is not closed here. Empty input
            // gives no records.
            while ((s = reader.ReadLine()) != null)
            {
                // 有効な行かどうか判定
                if (IsValidRow(row))
                {
                    // 列の処理
                    ReadColumn(s, row);
                }

                // 行の指定数足す
                ++row;
            }
        }


        //-------------------------------------------------------
        /// <summary>
        /// 列の処理
        /// </summary>
        /// <param name="s">一行分の文字列</param>
        /// <param name="row">行数</param>
        /// <returns>作成したレコード</returns>
        Record ReadColumn(string s, int row)
        {
            // 列数
            int column = 0;

            // 文字列クリア
            text.Length = 0;

            // レコード作成処理
            Record record = new Record(row);

            // Every comma splits, even inside quotes, and quote marks and spaces stay in the text.
            // "a,b," gives column 0 "a", column 1 "b" and column 2 "". An empty line gives a
            // single "" in column 0.
            for (int i = 0; i < s.Length; ++i)
            {
                char c = s[i];
                if (c == ',')
                {
                    // 有効な列かどうか判定
                    if (IsValidColumn(column))
                    {
                        // Columns outside the range are dropped but still counted, so kept keys
                        // keep their place in the line.
                        record.Add(column, text.ToString());
                    }
                    // 文字列の初期化
                    text.Length = 0;

                    // 列の指定数足す
                    ++column;
                }
                else
                {
                    text.Append(c);
                }
            }

            // 有効な列かどうか判定
            if (IsValidColumn(column))
            {
                // The last field has no comma after it, so it is added here once the loop ends.
                record.Add(column, text.ToString());
            }

            // 記録に残す
            records.Add(record);

            // 文字列クリア
            text.Length = 0;

            return record;
        }
    }

}
