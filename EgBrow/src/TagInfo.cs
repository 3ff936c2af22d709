/*
 * Raw record for one tag. Var holds the boxed value, whose runtime type must match the Type code
 * for TagItem to format it, and WriteVar holds the text edited for writing.
 */
using System;

namespace EgBrow
{
    public class TagInfo
    {
        public UInt16 Type;                      ///< フィールドデータ型
        public UInt16 Size;                      ///< データのサイズ
        public Object Var;                       ///< データの値
        public String Name;                      ///< タグ名
        public String Comment;                   ///< コメント
        public String Source;                    ///< ソース
        public String WriteVar;                  ///< Write値
        public UInt16 FIFO_RecordCount;          ///<! FIFOレコード数
        public UInt16 FIFO_Remain;               ///<! 最古レコード残数

        public TagInfo(){}
    }
}
