/*
 * Describes an input source and an output zone, each with a Compare method that matches against
 * raw identifying fields. OutputZoneInfo also packs its kind, device ID and zone ID into one uint
 * key, and each of these must parse as a byte. It can compare against such a key by unpacking the
 * parts and turning them back into decimal strings.
 */
using System;
using System.Linq;

namespace MelraRel.CommonCtrl.Pattern
{
    /// <summary>
    /// 入力操作必要情報クラス
    /// </summary>
    public class InputSourceInfo
    {
        /// <summary>
        /// 名称を取得するプロパティ
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 入力操作種別を取得するプロパティ
        /// </summary>
        public string Kind { get; }
        /// <summary>
        /// 入力操作タイプを取得するプロパティ
        /// </summary>
        public string Type { get; }

        /// <summary>
        /// 入力操作パラメータを取得するプロパティ
        /// </summary>
        public string[] Param { get { return param_; } }
        /// <summary>
        /// Public field behind Param, so callers can replace or change the array, and Compare reads
        /// it directly.
        /// </summary>
        public string[] param_;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="kind">入力操作種別</param>
        /// <param name="param">入力操作パラメータ</param>
        public InputSourceInfo(string name, string kind, string type, string[] param)
        {
            this.Name = name;
            this.Kind = kind;
            this.Type = type;
            this.param_ = param;
        }
        /// <summary>
        /// 比較メソッド
        /// </summary>
        /// <param name="kind">比較対象入力操作種別</param>
        /// <param name="param">比較対象入力操作パラメータ</param>
        /// <returns>値が一致したか否か</returns>
        public bool Compare(string kind, string[] param)
        {
            // Name and Type play no part in the match; only Kind and the parameter array do.
            if (this.Kind == kind)
            {
                var t = this.param_;
                if (t == null)
                {
                    // An instance without parameters never matches, even against a null param.
                    return false;
                }
                // An ordered, element-wise comparison: ["1","2"] matches ["1","2"] but not
                // ["2","1"].
                return t.SequenceEqual(param);
            }
            return false;
        }
    }

    /// <summary>
    /// 出力ゾーン情報クラス
    /// </summary>
    public class OutputZoneInfo
    {
        /// <summary>
        /// 出力ゾーン名を取得/設定するプロパティ
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 出力装置種別を取得/設定するプロパティ
        /// </summary>
        public string Kind { get; set; }
        /// <summary>
        /// 出力装置IDを取得/設定するプロパティ
        /// </summary>
        public string ID { get; set; }
        /// <summary>
        /// 出力ゾーンIDを取得/設定するプロパティ
        /// </summary>
        public string ZoneID { get; set; }

        /// <summary>
        /// Recomputed on every read, so it follows changes made through the setters.
        /// </summary>
        public uint Key { get { return GetKey(this.Kind, this.ID, this.ZoneID); } }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="name">出力ゾーン名</param>
        /// <param name="kind">出力装置種別</param>
        /// <param name="id">出力装置ID</param>
        /// <param name="zoneId">出力ゾーンID</param>
        public OutputZoneInfo(string name, string kind, string id, string zoneId)
        {
            this.Name = name;
            this.Kind = kind;
            this.ID = id;
            this.ZoneID = zoneId;
        }
        /// <summary>
        /// 比較メソッド
        /// </summary>
        /// <param name="kind">比較対象出力装置種別</param>
        /// <param name="id">比較対象出力装置ID</param>
        /// <param name="zoneId">比較対象出力ゾーンID</param>
        /// <returns>値が一致したか否か</returns>
        public bool Compare(string kind, string id, string zoneId)
        {
            // Uses plain string equality, so "01" and "1" differ here even though both give the
            // same Key.
            return this.Kind == kind && this.ID == id && this.ZoneID == zoneId;
        }
        public bool Compare(uint key)
        {
            // Unpacks the layout built by GetKey: bits 24–31 hold the kind, bits 8–15 the ID and
            // bits 0–7 the zone. The parts are compared as decimal text.
            return this.Kind == (key >> 24).ToString() && this.ID == ((key >> 8) & 0xff).ToString() && this.ZoneID == (key & 0xff).ToString();
        }


        public static readonly uint NoItemKey = GetKey(AppConst.NoItem, AppConst.NoItem, AppConst.NoItem);

        public static uint GetKey(string k, string id, string zone)
        {
            // Returns NoItemKey if any part is null, non-numeric or outside 0–255, such as "256".
            if (!byte.TryParse(k, out var kk) || !byte.TryParse(id, out var ii) || !byte.TryParse(zone, out var zz))
            {
                return NoItemKey;
            }
            // Example: kind "3", id "1", zone "2" gives (3<<24)+(1<<8)+2 = 50331906, and bits
            // 16–23 stay zero.
            return ((uint)kk << 24) + ((uint)ii << 8) + zz;
        }
    }
}
