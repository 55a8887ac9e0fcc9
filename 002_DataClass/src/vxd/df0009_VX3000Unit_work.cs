/*
 * Groups the editable PM and CT state frames that belong to one VX3000 unit, keyed by the unit ID.
 * The group itself never reads or writes a binary frame: Serialize returns an empty array,
 * Deserialize returns false and IsSave is false, so only the child frames reach storage through
 * Frames. aPm and aCt create children on first use with the current ID, and RemovePm and RemoveCt
 * drop them again. Copy rebuilds both children from another group so that the result holds the
 * same PM presence and the same CT IDs as the source.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using RM = ResourceServiceLib.Properties.Resources;

namespace DataClass.vxd
{
    //Editable dataのみ視覚化

    /// <summary>
    /// 表示バイナリ伝文 0009:VX3000ユニットの表すクラス。
    /// </summary>
    public class df0009_VX3000Unit_work : DataFrame
    {
        /// <summary>
        /// VX3000状態の一覧を取得する値。       
        /// </summary>
        public Map<ushort, df0086_VX3000CT> Ct { get; protected set; }
            = new Map<ushort, df0086_VX3000CT>();


        /// <summary>
        /// バイナリ伝文 0009:VX3000ユニットを表すクラスの新しいインスタンスを初期化する空のコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータファイルクラスのインスタンス。</param>
        protected df0009_VX3000Unit_work(SettingsBase owner)
            : base(owner)
        {
        }

        /// <summary>
        /// バイナリ伝文 0009:VX3000ユニットを表すクラスの新しいインスタンスを初期化するコンストラクタ。
        /// </summary>
        /// <param name="owner">親パラメータクラスの</param>
        /// <param name="id">ID。</param>
        /// <param name="init"></param>
        public df0009_VX3000Unit_work(SettingsBase owner, ushort id, bool init = false)
            : base(owner)
        {
            // The ID is stored first because children created later by aPm and aCt are built with
            // it; Initialize then discards any PM and all CTs.
            ID = id;
            if (init) Initialize();
        }

       

        /// <summary>
        /// IDを取得する値。製造者が自由に設定できる値。
        /// </summary>
        public ushort ID { get; set; }

        /// <summary>
        /// PM状態を取得する値。
        /// </summary>
        public df0089_VX3000PM Pm { get; set; }


        /// <summary>
        ///　PM状態を取得する。
        /// </summary>
        /// <returns></returns>
        public df0089_VX3000PM aPm()
        {
            // Creates and caches a PM on first call with the current ID; a PM that already exists
            // keeps the ID it was built with even if ID changes later.
            return Pm ?? (Pm = new df0089_VX3000PM(Owner_, ID, 0, true));
        }


        /// <summary>
        ///　VX3000状態を取得する。
        /// </summary>
        /// <returns></returns>
        public df0086_VX3000CT aCt(ushort ctId)
        {
            // A CT ID at or above DataConst.MaxCt returns null and adds nothing, so callers must
            // handle a null result.
            if (ctId >= DataConst.MaxCt) return null;
            df0086_VX3000CT val;
            if (!Ct.TryGetValue(ctId, out val))
            {
                // A missing CT is created initialized and stored, so repeated calls with the same
                // ID return the same instance.
                Ct.Add(ctId, val = new df0086_VX3000CT(Owner_, ID, ctId, true));
            }
            return val;
        }


        /// <summary>
        /// PM状態を削除する。
        /// </summary>
        public void RemovePm()
        {
            // With the reference cleared, Frames no longer includes PM frames and the next aPm
            // call builds a fresh one.
            Pm = null;
        }

        

        /// <summary>
        /// 指定されたCT状態を削除する。
        /// </summary>
        /// <param name="ctId"></param>
        public void RemoveCt(ushort ctId)
        {
            Ct.Remove(ctId);
        }

        /// <summary>
        /// フレームID。
        /// </summary>
        public override ushort FrameId { get { return 0xFFFF; } }
        /// <summary>
        /// ペイロードサイズ。
        /// </summary>
        public override ushort PayloadSize { get { return 0; } }
        /// <summary>
        /// 保存可能フラグ。
        /// </summary>
        public override bool IsSave { get { return false; } }
        /// <summary>
        /// キー情報。
        /// </summary>
        public override uint Key { get { return ID; } }

        /// <summary>
        /// フレーム・フレームリストを取得する。
        /// </summary>
        public override IEnumerable<DataFrame> Frames
        {
            get
            {
                // The order is fixed: the base frames, then the PM frames if a PM exists, then CT
                // frames in ascending CT key, so CTs added as 3 then 1 come out as 1 then 3.
                IEnumerable<DataFrame> frames = base.Frames;
                if (Pm != null)
                {
                    frames = frames.Concat(Pm.Frames);
                }
                frames = frames.Concat(Ct.Values.OrderBy(x => x.Key).SelectMany(x => x.Frames));
                return frames;
            }
        }

        /// <summary>
        /// 初期化する。
        /// </summary>
        public override void Initialize()
        {
            // Resets the base state and then empties both child collections, leaving a group with
            // no PM and no CTs.
            base.Initialize();
            RemovePm();
            Ct.Clear();
        }

        /// <summary>
        /// キー文字列を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToKeyString()
        {
            return "Tag=df0009_VX3000Unit_work, ID=" + ID;
        }

        /// <summary>
        /// 属性文字列を取得する。
        /// </summary>
        /// <returns></returns>
        public override string ToAttrString()
        {
            return string.Empty;
        }

        /// <summary>
        /// 作業領域自身はフレームを持たない(IsSave=false)。PM・CTは各フレームが書き込む。
        /// </summary>
        public override byte[] Serialize(AdditionalInfo p) { return new byte[0]; }
        /// <summary>
        /// 作業領域に対応するタグは無いので読み込まない。
        /// </summary>
        public override bool Deserialize(Tag tag, AdditionalInfo p) { return false; }

        /// <summary>
        /// DataFrameクラスのインスタンスのコピーを行う。
        /// </summary>
        /// <param name="src"></param>
        /// <param name="init">初期化時の値に戻すかどうかを指定する。</param>
        /// <returns></returns>
        public override bool Copy(DataFrame src, bool init)
        {
            // When base.Copy reports true the method returns at once and copies neither the PM nor
            // the CTs.
            if (base.Copy(src, init)) return true;

            df0009_VX3000Unit_work data = src as df0009_VX3000Unit_work;
            if (data == null) return false;
            // A source without a PM removes the local one, so PM presence matches the source.
            if (data.Pm == null)
            {
                RemovePm();
            }
            else
            {
                // aPm creates the local PM if needed before copying into it with init set to true.
                aPm().Copy(data.Pm, true);
            }
            // Clearing first ensures that CT IDs absent from the source do not survive the copy.
            Ct.Clear();
            foreach (KeyValuePair<ushort, df0086_VX3000CT> i in data.Ct)
            {
                aCt(i.Key).Copy(i.Value,true);
            }
            // One notification covers the whole CT rebuild instead of one per entry.
            OnPropertyChanged("Ct");
            return true;
        }
    }
}
