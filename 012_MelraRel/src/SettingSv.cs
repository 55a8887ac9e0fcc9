/*
 * Builds, for one unit ID, binding helpers for unit and surveillance settings, all read from the
 * shared XML document held by XDocManMant.Instance. The constructor reads the unit's model to pick
 * a standby-amp channel and then wraps XPath strings in small nested indexer classes. Paths under
 * Surveillance/Unit carry the Enable flags, and paths under UnitConfig/VX-3000Unit show whether
 * the hardware element exists. Apart from IsDetectEnable and UnitName, which are set once in the
 * constructor, every indexer and Visibility getter queries the document again on each read, so
 * bound values follow the document as it stands at that moment.
 */
using System;
using System.Xml.XPath;
using ResourceServiceLib.Properties;
using System.Windows;
using MelraRel.UtlPage;

namespace MelraRel
{
    public class SettingSv
    {
        private string unitID_;
        private string survUnitPath_;

        public SettingSv(string id)
        {
            // This is evaluated once, when the object is built, so later edits to the Failure
            // element do not change it.
            IsDetectEnable = XDocManMant.Instance.IsExist("//VX3000System/SystemPreset/Failure[@DetectEnable='" + AppConst.Use + "']");
            // id is already a string, and calling ToString on a null id throws
            // NullReferenceException before any path is built.
            this.unitID_ = id.ToString();
            this.survUnitPath_ = String.Format("//VX3000System/SystemPreset/Surveillance/Unit[@ID='{0}']", id);
            var unitPath = "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + id + "']";
            var unitElem = XDocManMant.Instance.Xdoc.XPathSelectElement(unitPath);
            // The null-conditional chain gives a null model name when the unit element or its
            // Model attribute is missing, and then no branch below matches, so standbyAmpCh stays
            // 0.
            var unitModelName = unitElem?.Attribute("Model")?.Value;
            var standbyAmpCh = 0;
            if (unitModelName == AppConst.VXModel_3004)
            {
                standbyAmpCh = 4;
            }
            else if (unitModelName == AppConst.VXModel_3008)
            {
                standbyAmpCh = 3;
            }
            else if (unitModelName == AppConst.VXModel_3016)
            {
                standbyAmpCh = 2;
            }
            UnitName = XDocMan.GetUnitName(unitElem, null, true);
            // 予備アンプ有無
            if (unitElem?.Attribute("UseStandbyAMP")?.Value != AppConst.Use)
                standbyAmpCh = 0;
            // For example, a 3008 unit with UseStandbyAMP equal to AppConst.Use gets standbyAmpCh
            // 3. IsAmpChecked[3] then looks up AMP[@ID=StandbyAmpID] instead of AMP[@ID='3'], and
            // AmpText receives "3".
            Amp = new Tuple<IsAmpChecked, IsAmpVisible, AmpText>(
                        new IsAmpChecked(String.Format("{0}/AMP", this.survUnitPath_), standbyAmpCh),
                        new IsAmpVisible(String.Format("{0}/DAUnit", unitPath), standbyAmpCh),
                        new AmpText(unitPath, standbyAmpCh.ToString()));
            // RemoConText is given no path because it only formats the ID label.
            Rm = new Tuple<IsChecked, IsVisible, RemoConText>(
                        new IsChecked(String.Format("{0}/RM", this.survUnitPath_)),
                        new IsVisible(String.Format("{0}/RMUnit", unitPath)),
                        new RemoConText());
            // Single-item tuples give every part the same Item1[...] binding shape as Amp and Rm.
            Im = new Tuple<IsChecked>(
                        new IsChecked(String.Format("{0}/Isolator", this.survUnitPath_)));
            CIn = new Tuple<IsChecked>(
                        new IsChecked(String.Format("{0}/ControlInput", this.survUnitPath_)));
            Sp = new Tuple<IsChecked, IsVisible>(
                        new IsChecked(String.Format("{0}/Zone", this.survUnitPath_)),
                        new IsVisible(String.Format("{0}/AudioOutput", unitPath)));
        }

        /// <summary>故障検出機能の有効/無効</summary>
        public bool IsDetectEnable { get; private set; }

        /// <summary>ユニット名</summary>
        public string UnitName { get; set; }

        /// <summary>アンプのBind用(アンプの有無、個数)</summary>
        public Tuple<IsAmpChecked, IsAmpVisible, AmpText> Amp { get; set; }

        /// <summary>リモコンのBind用(リモコンの有無、個数)</summary>
        public Tuple<IsChecked, IsVisible, RemoConText> Rm { get; set; }

        public Tuple<IsChecked> Im { get; set; }

        public Tuple<IsChecked> CIn { get; set; }

        public Tuple<IsChecked, IsVisible> Sp { get; set; }

        /// <summary>外部入力1の表示状態を取得（MV-3004使用時のみ非表示）</summary>
        public Visibility IsExtInput1Visible
        {
            get
            {
                // GetAttr is given the 3004 model name as its fallback, so a unit whose Model
                // cannot be read is treated like a 3004 and input 1 is collapsed.
                return XDocManMant.Instance.GetAttr(String.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']", unitID_), "Model", AppConst.VXModel_3004) != AppConst.VXModel_3004 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>外部入力2の表示状態を取得（MV-3008使用時のみ表示）</summary>
        public Visibility IsExtInput2Visible
        {
            get
            {
                // Here the fallback is an empty string, so input 2 is shown only when the model is
                // exactly the 3008 name.
                return XDocManMant.Instance.GetAttr(String.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']", unitID_), "Model", "") == AppConst.VXModel_3008 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>DSリンクの使用状態を取得</summary>
        public Visibility IsDSLinkVisible
        {
            get
            {
                // With AppConst.Use as the fallback, the link is shown unless the DS attribute
                // equals UnUse. Hidden keeps the control's layout space, whereas Collapsed does
                // not.
                return XDocManMant.Instance.GetAttr(String.Format("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']", unitID_), "DS", AppConst.Use) != AppConst.UnUse ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public bool this[string name]
        {
            // Reads the named attribute of this unit's surveillance element; true only when it
            // equals AppConst.Use.
            get { return XDocManMant.Instance.GetAttr(survUnitPath_, name, "") == AppConst.Use; }
        }

        public class IsChecked
        {
            private string path_;
            public bool this[int id]
            {
                // For example, with path ".../RM" and id 2, this reads the Enable attribute of
                // ".../RM[@ID='2']". Any other value, or no such attribute, gives false.
                get { return XDocManMant.Instance.GetAttr(String.Format("{0}[@ID='{1}']", path_, id), "Enable", "") == AppConst.Use; }
            }

            public IsChecked(string path)
            {
                path_ = path;
            }
        }

        public class IsAmpChecked
        {
            private string path_;
            private int standbyAmpCh_;
            public bool this[int id]
            {
                get { return XDocManMant.Instance.GetAttr(String.Format("{0}[@ID='{1}']", path_, ampId(id)), "Enable", "") == AppConst.Use; }
            }

            private string ampId(int id)
            {
                // Only the channel that matches standbyAmpCh_ is replaced by the standby ID. When
                // the constructor passed 0, only id 0 is remapped.
                return id != standbyAmpCh_ ? id.ToString() : AppConst.StandbyAmpID;
            }

            public IsAmpChecked(string path, int standbyAmpCh)
            {
                path_ = path;
                standbyAmpCh_ = standbyAmpCh;
            }
        }

        public class IsVisible
        {
            private string path_;
            public Visibility this[int id]
            {
                get { return XDocManMant.Instance.Xdoc.XPathSelectElement(String.Format("{0}[@ID='{1}']", path_, id)) != null ? Visibility.Visible : Visibility.Collapsed; }
            }

            public IsVisible(string path)
            {
                path_ = path;
            }
        }

        public class IsAmpVisible
        {
            private string path_;
            private int standbyAmpCh_;
            public Visibility this[int id]
            {
                get
                {
                    // This is the same channel-to-ID mapping as IsAmpChecked.ampId, applied here
                    // to the DAUnit elements.
                    var ampId = id != standbyAmpCh_ ? id.ToString() : AppConst.StandbyAmpID;
                    // The element only has to exist to give Visible; its attributes are not read.
                    return XDocManMant.Instance.Xdoc.XPathSelectElement(String.Format("{0}[@ID='{1}']", path_, ampId)) != null ? Visibility.Visible : Visibility.Collapsed;
                }
            }

            public IsAmpVisible(string path, int standbyAmpCh)
            {
                path_ = path;
                standbyAmpCh_ = standbyAmpCh;
            }
        }

        public class AmpText
        {
            private string path_;
            private string standbyAmpCh_;
            /// <summary>
            /// Ch is compared as a string, so "1" through "4" map to their resource labels and any
            /// other value yields an empty string.
            /// </summary>
            public string this[string Ch]
            {
                get
                {
                    var result = string.Empty;
                    switch (Ch)
                    {
                        case "1":
                            result = Resources.UiCommon_Ch01;
                            break;
                        case "2":
                            result = Resources.UiCommon_Ch02;
                            break;
                        case "3":
                            result = Resources.UiCommon_Ch03;
                            break;
                        case "4":
                            result = Resources.UiCommon_Ch04;
                            break;
                    }
                    // UseStandbyAMP is checked again on every read, on top of the constructor's
                    // check. For example, Ch "3" with standbyAmpCh_ "3" and the flag set returns
                    // the Ch03 label followed by "/" and the standby label. When the model was
                    // unknown, standbyAmpCh_ is "0", so no channel from "1" to "4" matches.
                    if (Ch == standbyAmpCh_ && XDocManMant.Instance.GetAttr(path_, "UseStandbyAMP", "") == AppConst.Use)
                    {
                        result = String.Format("{0}/{1}", result, Resources.UiCommon_Standby);
                    }
                    return result;
                }
            }

            public AmpText(string path, string standbyAmpCh)
            {
                path_ = path;
                standbyAmpCh_ = standbyAmpCh;
            }
        }

        public class RemoConText
        {
            public string this[string id]
            {
                // Builds the ID resource label, a colon and the id, such as the label followed by
                // ":5" for id "5".
                get { return String.Format("{0}:{1}", Resources.UiCommon_ID, id); }
            }
        }
    }
}
