using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ResourceServiceLib;
using ResourceServiceLib.Properties;
using static MelraRel.XDocMan;

namespace MelraRel
{
    /// <summary>
    /// Holds the label lookups, visibility rules and error-bit definitions shared by the unit
    /// status screens. All tables are static and are filled once per process by static
    /// constructors.
    /// </summary>
    public static class UnitStateConst
    {
        /// <summary>
        /// These static field initializers run before the static constructor body, so the
        /// dictionaries already exist when the Adds execute.
        /// </summary>
        private static Dictionary<ConfigurationType, string> CMessageDic = new Dictionary<ConfigurationType, string>();
        private static Dictionary<StatusType, string> SMessageDic = new Dictionary<StatusType, string>();

        /// <summary>
        /// This is a public mutable static, not a constant. Assigning it changes the suffix of
        /// every label built by getItemString from then on.
        /// </summary>
        public static string ItemBlank = "";

        /// <summary>
        /// 機材状態設定ボタン名取得
        /// </summary>
        public static string UnitStateButtonName(CurrentUnitStateType unitState)
        {
            // Values without a case, such as getting and none, return an empty string rather than
            // a label.
            string message = "";
            switch (unitState)
            {
                case CurrentUnitStateType.error:
                    message = Resources.UiUnitStatus_Status_error;
                    break;
                case CurrentUnitStateType.difference:
                    message = Resources.UiUnitStatus_Difference;
                    break;
                case CurrentUnitStateType.correnct:
                    message = Resources.UiUnitStatus_Status_correct;
                    break;
                default:
                    break;
            }
            return message;
        }

        /// <summary>
        /// UnitType文字列取得
        /// </summary>
        public static string UnitTypeName(eUnitType unitType)
        {
            // eUnitType.None and any value not handled below fall back to the "none" configuration
            // label.
            string message = Resources.UiUnitStatus_Configuration_None;

            switch (unitType)
            {
                case eUnitType.eNx300:
                    message = Resources.UiAddExtUnit_NX_300;
                    break;
                case eUnitType.eVx3004F:
                    message = Resources.UiAddUnit_VX_3004F;
                    break;
                case eUnitType.eVx3008F:
                    message = Resources.UiAddUnit_VX_3008F;
                    break;
                case eUnitType.eVx3016F:
                    message = Resources.UiAddUnit_VX_3016F;
                    break;
                default:
                    break;
            }
            return message;
        }

        /// <summary>
        /// RMType文字列取得
        /// </summary>
        public static string RmTypeName(RmType rmType)
        {
            // RmType values not listed fall back to the "none" configuration label.
            string message = Resources.UiUnitStatus_Configuration_None;

            switch (rmType)
            {
                case RmType.RM300X:
                    message = Resources.UiEqu_RM_300X;
                    break;
                case RmType.RM200SF:
                    message = Resources.UiEqu_RM_200SF;
                    break;
                case RmType.VX3000IM:
                    message = Resources.UiAddUnit_VX_3000IM;
                    break;
                case RmType.RM500:
                    message = Resources.UiEqu_RM_500;
                    break;
                default:
                    break;
            }
            return message;
        }

        /// <summary>
        /// AmpType文字列取得
        /// </summary>
        public static string AmpTypeName(AmpType ampType)
        {
            // Any AmpType not listed falls back to the "none" configuration label.
            string message = Resources.UiUnitStatus_Configuration_None;

            switch (ampType)
            {
                case AmpType.amp150W:
                    message = Resources.UiAmp_150W;
                    break;
                case AmpType.amp300W:
                    message = Resources.UiAmp_300W;
                    break;
                case AmpType.amp500W:
                    message = Resources.UiAmp_500W;
                    break;

                case AmpType.amp120W:
                    message = Resources.UiAmp_120W;
                    break;
                case AmpType.amp240W:
                    message = Resources.UiAmp_240W;
                    break;
                case AmpType.amp360W:
                    message = Resources.UiAmp_360W;
                    break;

                case AmpType.amp300LO:
                    message = Resources.UiAmp_300LO;
                    break;
                default:
                    break;
            }
            return message;
        }

        /// <summary>
        /// VX3000PmType文字列取得
        /// </summary>
        public static string PmTypeName(bool exist)
        {
            // Presence alone decides the label; absence shows the "none" configuration text.
            if(exist == false)
            {
                return Resources.UiUnitStatus_Configuration_None;
            }
            else
            {
                return Resources.UiEqu_VX3000PM;
            }
        }

        /// <summary>
        /// CtTypeType文字列取得
        /// </summary>
        public static string CtTypeName(bool exist)
        {
            // Presence alone decides the label; absence shows the "none" configuration text.
            if(exist == false)
            {
                return Resources.UiUnitStatus_Configuration_None;
            }
            else
            {
                return Resources.UiEqu_VX3000CT;
            }
        }


        static UnitStateConst()
        {
            //CMessageDic
            CMessageDic.Add(ConfigurationType.none, "UiUnitStatus_Configuration_None");
            // Adding a second entry with the same key would make the static constructor throw.
            CMessageDic.Add(ConfigurationType.used, "UiUnitStatus_Configuration_Used");
            CMessageDic.Add(ConfigurationType.unused, "UiUnitStatus_Configuration_Unused");

            //SMessageDic
            SMessageDic.Add(StatusType.correct, "UiUnitStatus_Status_correct");
            // The StatusType keys here must stay one-to-one with the enum.
            SMessageDic.Add(StatusType.normal, "UiUnitStatus_Status_Normal");
            SMessageDic.Add(StatusType.error, "UiUnitStatus_Status_error");
        }

        public static string getString(ConfigurationType type)
        {
            // The indexer throws KeyNotFoundException for a ConfigurationType value with no entry.
            // The stored string is a resource name, resolved at call time, so the label follows
            // the current resource culture.
            return ResourceService.GetString(CMessageDic[type]);
            
        }

        public static string getString(StatusType type)
        {
            // The same rule applies here: only correct, normal and error are registered, and any
            // other value throws.
            return ResourceService.GetString(SMessageDic[type]);
        }

        public static string getItemString(string value)
        {
            // Every item label returned by the nested getString methods passes through here. A
            // null value yields only the suffix, because string concatenation treats null as
            // empty.
            return value + ItemBlank;
        }
        /// <summary>
        /// 全てのDataGridを表示する
        /// </summary>
        /// <param name="work"></param>
        private static void OnInitVisibleGrid(DataGrid work)
        {
            // A null grid is ignored instead of throwing.
            if (work != null)
            {
                // Visibility is set unconditionally, so a Hidden or Collapsed grid becomes shown.
                work.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 画面設定
        /// </summary>
        public static class WindowSetting
        {
            /// <summary>
            /// DataGridの先頭子要素をたどり、最初に見つかったButtonを非表示にする
            /// </summary>
            public static void init(DataGrid grid)
            {
                // Every exception is swallowed, including the one VisualTreeHelper throws for a
                // null grid. A failed search leaves the grid exactly as it was.
                try
                {
                    DependencyObject element = grid;
                    // Only child index 0 is followed at each level, so a Button that sits in a
                    // later sibling branch is never found. Reaching a node with no children ends
                    // the search quietly and leaves everything visible.
                    while (!(element is Button))
                    {
                        // A leaf is reached before any Button is met. Returning here keeps
                        // GetChild from being asked for index 0 of an element that has no
                        // children.
                        if (VisualTreeHelper.GetChildrenCount(element) <= 0)
                        {
                            return;
                        }
                        // The walk always descends into the first child. Its result depends on the
                        // control template's element order, not on what is shown on screen.
                        element = VisualTreeHelper.GetChild(element, 0);
                    }
                    (element as Button).Visibility = Visibility.Hidden;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// NX詳細画面用定数クラス
        /// </summary>
        public static class NxDetail
        {
            /// <summary>
            /// NX詳細項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→詳細ボタンをクリック　を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// Members keep the same order as the NxErrorState bits, so member index n
                /// corresponds to bit 1 &lt;&lt; n. For example, nicError is index 7 and maps to
                /// 128. Reordering either enum breaks that pairing for callers that rely on it.
                /// </summary>
                dc24vError,
                dc12VError,
                inputAudio1chError,
                inputAudio2chError,
                outputSound1chError,
                outputSound2chError,
                inputControl8chError,
                nicError,
                soundFile1Error,
                soundFile2Error,
                soundFile3Error,
                soundFile4Error,
                soundFile5Error,
                soundFile6Error,
                soundFile7Error,
                soundFile8Error
            }

            /// <summary>
            /// IMsgDic is filled once by the static constructor, which runs before any member of
            /// NxDetail is used. Every ItemType member needs exactly one Add there, because a
            /// second Add for the same key throws and makes the type unusable.
            /// </summary>
            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();

            /// <summary>
            /// If any Add throws here, the static constructor fails. Every later use of NxDetail
            /// then throws TypeInitializationException.
            /// </summary>
            static NxDetail()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.dc24vError, "UiUnitStatus_Item_dc24vError");
                IMsgDic.Add(ItemType.dc12VError, "UiUnitStatus_Item_dc12VError");
                IMsgDic.Add(ItemType.inputAudio1chError, "UiUnitStatus_Item_inputAudio1chError");
                IMsgDic.Add(ItemType.inputAudio2chError, "UiUnitStatus_Item_inputAudio2chError");
                IMsgDic.Add(ItemType.outputSound1chError, "UiUnitStatus_Item_outputSound1chError");
                IMsgDic.Add(ItemType.outputSound2chError, "UiUnitStatus_Item_outputSound2chError");
                IMsgDic.Add(ItemType.inputControl8chError, "UiUnitStatus_Item_inputControl8chError");
                IMsgDic.Add(ItemType.nicError, "UiUnitStatus_Item_nicError");
                IMsgDic.Add(ItemType.soundFile1Error, "UiUnitStatus_Item_soundFile1Error");
                IMsgDic.Add(ItemType.soundFile2Error, "UiUnitStatus_Item_soundFile2Error");
                IMsgDic.Add(ItemType.soundFile3Error, "UiUnitStatus_Item_soundFile3Error");
                IMsgDic.Add(ItemType.soundFile4Error, "UiUnitStatus_Item_soundFile4Error");
                IMsgDic.Add(ItemType.soundFile5Error, "UiUnitStatus_Item_soundFile5Error");
                IMsgDic.Add(ItemType.soundFile6Error, "UiUnitStatus_Item_soundFile6Error");
                IMsgDic.Add(ItemType.soundFile7Error, "UiUnitStatus_Item_soundFile7Error");
                IMsgDic.Add(ItemType.soundFile8Error, "UiUnitStatus_Item_soundFile8Error");
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // The indexer throws KeyNotFoundException for an ItemType that was cast from an
                // unregistered int, or for a member added to the enum but not to IMsgDic. The name
                // is then resolved through ResourceService on every call.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible; the type argument does not change the result.
                return Visibility.Visible;
            }
        }

        public static class Detail 
        {
            /// <summary>
            /// 詳細画面
            /// </summary>
            public enum ItemType
            {
                /// <summary>
                /// Each member needs a matching Add in the static constructor below.
                /// </summary>
                system,
                controlInput,
                externalInput,
                stbInput,
                ds,
                amp,
                svAmp,
                sp,
                rm,
                im
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();

            /// <summary>
            /// The key strings are resource names; they are resolved on each getString call, not
            /// here.
            /// </summary>
            static Detail()
            {
                IMsgDic.Add(ItemType.system, "UiUnitStatus_Item_system");
                IMsgDic.Add(ItemType.controlInput, "UiUnitStatus_Item_controlInput");
                IMsgDic.Add(ItemType.externalInput, "UiUnitStatus_Item_externalInput");
                IMsgDic.Add(ItemType.stbInput, "UiUnitStatus_Item_stbInput");
                IMsgDic.Add(ItemType.ds, "UiUnitStatus_Item_ds");
                IMsgDic.Add(ItemType.amp, "UiUnitStatus_Item_amp");
                IMsgDic.Add(ItemType.svAmp, "UiUnitStatus_Item_svAmp");
                IMsgDic.Add(ItemType.sp, "UiUnitStatus_Item_sp");
                IMsgDic.Add(ItemType.rm, "UiUnitStatus_Item_rm");
                // The im item uses the Isolator resource name, not one derived from the member
                // name.
                IMsgDic.Add(ItemType.im, "UiUnitStatus_Item_Isolator");
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..9.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible; the type argument does not change the result.
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Inside UnitStateConst, the simple name System binds to this nested class. Framework
        /// types must be written as global::System… here.
        /// </summary>
        public static class System
        {
            /// <summary>
            /// システム項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)上段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// Each member needs both a label key and a visibility flag below.
                /// </summary>
                connectError,
                unitInnerError,
                unitError,
                settingData,
                soundData,
                analogLink,
                dcPower1,
                lanConnector1,
                lanConnector2

            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            /// <summary>
            /// Each ItemType member used with getVisibility needs an entry, or the call throws.
            /// </summary>
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// Labels and visibility flags are filled in separate blocks. Both must cover every
            /// ItemType.
            /// </summary>
            static System()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.connectError, "UiUnitStatus_Item_AbnormalConnection");
                IMsgDic.Add(ItemType.unitInnerError, "UiLog_Function_Unit_abnormality");
                IMsgDic.Add(ItemType.unitError, "UiLog_Function_Model_abnormality");
                IMsgDic.Add(ItemType.settingData, "UiLog_Function_Setting_data_abnormality");
                IMsgDic.Add(ItemType.soundData, "UiLog_Function_Sound_source_data_abnormality");
                IMsgDic.Add(ItemType.analogLink, "UiLog_Function_Analog_link_connector");
                IMsgDic.Add(ItemType.dcPower1, "UiLog_Function_Unit_power_abnormality");
                // The key itself contains "/ A", so the resource name must match character for
                // character.
                IMsgDic.Add(ItemType.lanConnector1, "UiUnitStatus_Item_LANConnector/ A");
                IMsgDic.Add(ItemType.lanConnector2, "UiUnitStatus_Item_LANConnector/ B");

                //IsDetailVisibleDic
                IsDetailVisibleDic.Add(ItemType.connectError, false);
                IsDetailVisibleDic.Add(ItemType.unitInnerError, false);
                IsDetailVisibleDic.Add(ItemType.unitError, false);
                IsDetailVisibleDic.Add(ItemType.settingData, false);
                // soundData is the single system item whose detail is shown. Changing any of these
                // flags changes which rows getVisibility hides.
                IsDetailVisibleDic.Add(ItemType.soundData, true);
                IsDetailVisibleDic.Add(ItemType.analogLink, false);
                IsDetailVisibleDic.Add(ItemType.dcPower1, false);
                IsDetailVisibleDic.Add(ItemType.lanConnector1, false);
                IsDetailVisibleDic.Add(ItemType.lanConnector2, false);
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)上段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws KeyNotFoundException for an unregistered ItemType.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)上段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // The lookup throws KeyNotFoundException for any ItemType value not registered in
                // the static constructor. Today only soundData maps to true, so every other system
                // row is Hidden, which keeps its layout space. Collapsed would not.
                if ( !IsDetailVisibleDic[type] )
                {
                    return Visibility.Hidden;
                }

                return Visibility.Visible;
            }
        }

        public static class ControlInput
        {
            /// <summary>
            /// コントロール入力項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// Members 1..18 map to resource keys suffixed 1..18.
                /// </summary>
                controlIn1,
                controlIn2,
                controlIn3,
                controlIn4,
                controlIn5,
                controlIn6,
                controlIn7,
                controlIn8,
                controlIn9,
                controlIn10,
                controlIn11,
                controlIn12,
                controlIn13,
                controlIn14,
                controlIn15,
                controlIn16,
                controlIn17,
                controlIn18
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// Every key is built by concatenation at startup, giving "…/ 1" through "…/ 18".
            /// </summary>
            static ControlInput()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.controlIn1, "UiUnitStatus_Item_controlInput/ " + 1);
                IMsgDic.Add(ItemType.controlIn2, "UiUnitStatus_Item_controlInput/ " + 2);
                IMsgDic.Add(ItemType.controlIn3, "UiUnitStatus_Item_controlInput/ " + 3);
                IMsgDic.Add(ItemType.controlIn4, "UiUnitStatus_Item_controlInput/ " + 4);
                IMsgDic.Add(ItemType.controlIn5, "UiUnitStatus_Item_controlInput/ " + 5);
                IMsgDic.Add(ItemType.controlIn6, "UiUnitStatus_Item_controlInput/ " + 6);
                IMsgDic.Add(ItemType.controlIn7, "UiUnitStatus_Item_controlInput/ " + 7);
                IMsgDic.Add(ItemType.controlIn8, "UiUnitStatus_Item_controlInput/ " + 8);
                IMsgDic.Add(ItemType.controlIn9, "UiUnitStatus_Item_controlInput/ " + 9);
                IMsgDic.Add(ItemType.controlIn10, "UiUnitStatus_Item_controlInput/ " + 10);
                IMsgDic.Add(ItemType.controlIn11, "UiUnitStatus_Item_controlInput/ " + 11);
                IMsgDic.Add(ItemType.controlIn12, "UiUnitStatus_Item_controlInput/ " + 12);
                IMsgDic.Add(ItemType.controlIn13, "UiUnitStatus_Item_controlInput/ " + 13);
                IMsgDic.Add(ItemType.controlIn14, "UiUnitStatus_Item_controlInput/ " + 14);
                IMsgDic.Add(ItemType.controlIn15, "UiUnitStatus_Item_controlInput/ " + 15);
                IMsgDic.Add(ItemType.controlIn16, "UiUnitStatus_Item_controlInput/ " + 16);
                IMsgDic.Add(ItemType.controlIn17, "UiUnitStatus_Item_controlInput/ " + 17);
                IMsgDic.Add(ItemType.controlIn18, "UiUnitStatus_Item_controlInput/ " + 18);
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..17.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible.
                return Visibility.Visible;
            }
        }

        public static class ExternalInput
        {
            /// <summary>
            /// 外部機器入力項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// externalIn1 and externalIn2 use resource keys suffixed 1 and 2.
                /// </summary>
                externalIn1,
                externalIn2
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// There are two entries, with numbered keys.
            /// </summary>
            static ExternalInput()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.externalIn1, "UiUnitStatus_Item_externalInput/ " + 1);
                IMsgDic.Add(ItemType.externalIn2, "UiUnitStatus_Item_externalInput/ " + 2);
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..1.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible.
                return Visibility.Visible;
            }
        }

        public static class StbInput
        {
            /// <summary>
            /// STB入力項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// This is the only member, so IMsgDic holds one entry.
                /// </summary>
                stbInput
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// This holds a single entry.
            /// </summary>
            static StbInput()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.stbInput, "UiUnitStatus_Item_stbInput");
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // Only stbInput is registered.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible.
                return Visibility.Visible;
            }
        }

        public static class Ds
        {
            /// <summary>
            /// DS項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// Each member needs a matching Add in the static constructor below.
                /// </summary>
                dsLinkConnector,
                chargingCircuit,
                abnormalBattery,
                dcPower
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// This holds four entries, mixing UiLog_ and UiUnitStatus_ resource names.
            /// </summary>
            static Ds()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.dsLinkConnector, "UiLog_Function_DS_link_connector");
                IMsgDic.Add(ItemType.chargingCircuit, "UiLog_Function_Charging_circuit_failure");
                IMsgDic.Add(ItemType.abnormalBattery, "UiUnitStatus_Item_AbnormalBattery");
                IMsgDic.Add(ItemType.dcPower, "UiUnitStatus_Item_DCPowerFailure");
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..3.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible.
                return Visibility.Visible;
            }
        }

        public static class Amp
        {
            /// <summary>
            /// パワーアンプ項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// amp1..amp4 take ordinals 0..3 and use resource keys suffixed 1..4.
                /// </summary>
                amp1,
                amp2,
                amp3,
                amp4
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// There are four entries, numbered 1..4.
            /// </summary>
            static Amp()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.amp1, "UiUnitStatus_Item_amp/ " + 1);
                IMsgDic.Add(ItemType.amp2, "UiUnitStatus_Item_amp/ " + 2);
                IMsgDic.Add(ItemType.amp3, "UiUnitStatus_Item_amp/ " + 3);
                IMsgDic.Add(ItemType.amp4, "UiUnitStatus_Item_amp/ " + 4);
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..3.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible.
                return Visibility.Visible;
            }
        }

        public static class AmpDetail
        {
            /// <summary>
            /// パワーアンプ詳細画面区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→
            /// 　内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)→下段の ( AMP 1 / AMP 2 / AMP 3 / AMP 4 )ボタンをクリック　を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// Index n of this enum corresponds to AmpErrorState bit 1 &lt;&lt; n. For example,
                /// dcFuse is index 4 and pairs with dcFuseError = 16. Keep both enums in the same
                /// order.
                /// </summary>
                connect,
                unit,
                dc,
                svAmp,
                dcFuse,
                overHeat,
                fan,
                Operate,
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// Several entries share resource names with System and RmDetail, so editing one of
            /// those resources changes all screens that use it.
            /// </summary>
            static AmpDetail()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.connect, "UiUnitStatus_Item_AbnormalConnection");
                IMsgDic.Add(ItemType.unit, "UiLog_Function_Model_abnormality");
                IMsgDic.Add(ItemType.dc, "UiUnitStatus_Item_DCPowerFailure");
                IMsgDic.Add(ItemType.svAmp, "UiUnitStatus_Item_AbnormalAmpOutput");
                IMsgDic.Add(ItemType.dcFuse, "UiLog_Function_DC_fuse_broken");
                IMsgDic.Add(ItemType.overHeat, "UiUnitStatus_Item_OverheatingFailure");
                IMsgDic.Add(ItemType.fan, "UiUnitStatus_Item_AbnormalFan");
                IMsgDic.Add(ItemType.Operate, "UiUnitStatus_Item_OperateFault");
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→
            /// 　内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)→下段の ( AMP 1 / AMP 2 / AMP 3 / AMP 4 )ボタンをクリック　での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..7.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→
            /// 　内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)→下段の ( AMP 1 / AMP 2 / AMP 3 / AMP 4 )ボタンをクリック
            /// </remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Hidden, whatever the item, so every row of the AMP detail
                // screen is hidden through this path.
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// AMPエラー状態
        /// </summary>
        /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→
        /// 　内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)→下段の ( AMP 1 / AMP 2 / AMP 3 / AMP 4 )ボタンをクリック</remarks>
        [Flags]
        public enum AmpErrorState
        {
            /// <summary>
            /// エラーなし
            /// </summary>
            none = 0,
            /// <summary>
            /// 接続エラー
            /// </summary>
            connectError = 1 << 0,
            /// <summary>
            /// ユニット情報エラー
            /// </summary>
            unitError = 1 << 1,
            /// <summary>
            /// DC電源異常
            /// </summary>
            dcError = 1 << 2,
            /// <summary>
            /// SvAmp出力異常
            /// </summary>
            svAmpError = 1 << 3,
            /// <summary>
            /// DCヒューズ断
            /// </summary>
            dcFuseError = 1 << 4,
            /// <summary>
            /// 過熱監視
            /// </summary>
            overHeatError = 1 << 5,
            /// <summary>
            /// ファン異常
            /// </summary>
            fanError = 1 << 6,
            /// <summary>
            /// 操作不良異常
            /// </summary>
            OperateError = 1 << 7,
        }

        public static class SvAmp
        {
            /// <summary>
            /// SV-AMP項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// There is a single item, so IMsgDic holds one entry.
                /// </summary>
                svAmpOutput
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// This holds a single entry.
            /// </summary>
            static SvAmp()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.svAmpOutput, "UiUnitStatus_Item_AbnormalAmpOutput");
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // Only svAmpOutput is registered.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible.
                return Visibility.Visible;
            }
        }

        public static class Sp
        {
            /// <summary>
            /// SP項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// The A/B members take ordinals 0..7 and sp1..sp16 take 8..23. Appending keeps the
                /// existing ints stable.
                /// </summary>
                sp1A,
                sp1B,
                sp2A,
                sp2B,
                sp3A,
                sp3B,
                sp4A,
                sp4B,
                sp1,
                sp2,
                sp3,
                sp4,
                sp5,
                sp6,
                sp7,
                sp8,
                sp9,
                sp10,
                sp11,
                sp12,
                sp13,
                sp14,
                sp15,
                sp16
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// The suffixed entries read Resources at this point, so ResourceServiceLib must be
            /// loadable before Sp is first used.
            /// </summary>
            static Sp()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.sp1A, "UiUnitStatus_Item_sp/ " + 1+ Resources.UiLog_Contents2_A);
                IMsgDic.Add(ItemType.sp1B, "UiUnitStatus_Item_sp/ " + 1+Resources.UiLog_Contents2_B);
                IMsgDic.Add(ItemType.sp2A, "UiUnitStatus_Item_sp/ " + 2 + Resources.UiLog_Contents2_A);
                IMsgDic.Add(ItemType.sp2B, "UiUnitStatus_Item_sp/ " + 2 + Resources.UiLog_Contents2_B);
                IMsgDic.Add(ItemType.sp3A, "UiUnitStatus_Item_sp/ " + 3 + Resources.UiLog_Contents2_A);
                IMsgDic.Add(ItemType.sp3B, "UiUnitStatus_Item_sp/ " + 3 + Resources.UiLog_Contents2_B);
                IMsgDic.Add(ItemType.sp4A, "UiUnitStatus_Item_sp/ " + 4 + Resources.UiLog_Contents2_A);
                IMsgDic.Add(ItemType.sp4B, "UiUnitStatus_Item_sp/ " + 4 + Resources.UiLog_Contents2_B);

                // The plain sp1..sp16 keys carry no suffix. "UiUnitStatus_Item_sp/ 1" is therefore
                // a prefix of the sp1A and sp1B keys but a separate resource name.
                IMsgDic.Add(ItemType.sp1, "UiUnitStatus_Item_sp/ " + 1);
                IMsgDic.Add(ItemType.sp2, "UiUnitStatus_Item_sp/ " + 2);
                IMsgDic.Add(ItemType.sp3, "UiUnitStatus_Item_sp/ " + 3);
                IMsgDic.Add(ItemType.sp4, "UiUnitStatus_Item_sp/ " + 4);
                IMsgDic.Add(ItemType.sp5, "UiUnitStatus_Item_sp/ " + 5);
                IMsgDic.Add(ItemType.sp6, "UiUnitStatus_Item_sp/ " + 6);
                IMsgDic.Add(ItemType.sp7, "UiUnitStatus_Item_sp/ " + 7);
                IMsgDic.Add(ItemType.sp8, "UiUnitStatus_Item_sp/ " + 8);
                IMsgDic.Add(ItemType.sp9, "UiUnitStatus_Item_sp/ " + 9);
                IMsgDic.Add(ItemType.sp10, "UiUnitStatus_Item_sp/ " + 10);
                IMsgDic.Add(ItemType.sp11, "UiUnitStatus_Item_sp/ " + 11);
                IMsgDic.Add(ItemType.sp12, "UiUnitStatus_Item_sp/ " + 12);
                IMsgDic.Add(ItemType.sp13, "UiUnitStatus_Item_sp/ " + 13);
                IMsgDic.Add(ItemType.sp14, "UiUnitStatus_Item_sp/ " + 14);
                IMsgDic.Add(ItemType.sp15, "UiUnitStatus_Item_sp/ " + 15);
                IMsgDic.Add(ItemType.sp16, "UiUnitStatus_Item_sp/ " + 16);
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..23.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible.
                return Visibility.Visible;
            }
        }

        public static class Rm
        {
            /// <summary>
            /// RM項目区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)上段
            /// を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// The ordinals run 0..7 and line up with the number inside each resource key.
                /// </summary>
                rm1,
                rm2,
                rm3,
                rm4,
                rm5,
                rm6,
                rm7,
                rm8
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// There are eight entries, whose numbers run from 0 to 7.
            /// </summary>
            static Rm()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.rm1, "UiUnitStatus_Item_rm/ " + 0);
                IMsgDic.Add(ItemType.rm2, "UiUnitStatus_Item_rm/ " + 1);
                IMsgDic.Add(ItemType.rm3, "UiUnitStatus_Item_rm/ " + 2);
                IMsgDic.Add(ItemType.rm4, "UiUnitStatus_Item_rm/ " + 3);
                IMsgDic.Add(ItemType.rm5, "UiUnitStatus_Item_rm/ " + 4);
                IMsgDic.Add(ItemType.rm6, "UiUnitStatus_Item_rm/ " + 5);
                IMsgDic.Add(ItemType.rm7, "UiUnitStatus_Item_rm/ " + 6);
                IMsgDic.Add(ItemType.rm8, "UiUnitStatus_Item_rm/ " + 7);
            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)上段
            /// での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..7.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)上段
            /// での表示を参照</remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Visible.
                return Visibility.Visible;
            }
        }

        public static class RmDetail
        {
            /// <summary>
            /// RM詳細画面区分
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→
            /// 　内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)→上段の ( RM 1 / RM 2 / RM 3 / RM 4 / RM 5 / RM 6 / RM 7 / RM 8 )ボタンをクリック　を参照</remarks>
            public enum ItemType
            {
                /// <summary>
                /// RmErrorState keeps three placement bits (no connection, over-connection, ID
                /// duplication) below these items. Item index n therefore pairs with bit 1 &lt;&lt;
                /// (n + 3). For example, connectState is 8 and bodyRmAudio is 4096.
                /// </summary>
                connectState,
                startState,
                unit,
                number,
                micElement,
                micConnector,
                power,
                talkSw,
                emergencySw,
                bodyRmAudio
            }

            private static Dictionary<ItemType, string> IMsgDic = new Dictionary<ItemType, string>();
            private static Dictionary<ItemType, bool> IsDetailVisibleDic = new Dictionary<ItemType, bool>();

            /// <summary>
            /// Keys are shared with the System and AmpDetail tables where the wording is the same.
            /// </summary>
            static RmDetail()
            {
                //IMsgDic
                IMsgDic.Add(ItemType.connectState, "UiUnitStatus_Item_AbnormalConnection");
                IMsgDic.Add(ItemType.startState, "UiLog_Function_Unit_starting_abnormality");
                IMsgDic.Add(ItemType.unit, "UiLog_Function_Model_abnormality");
                IMsgDic.Add(ItemType.number, "UiLog_Function_RmNumber_failure");
                IMsgDic.Add(ItemType.micElement, "UiLog_Function_Microphone_failure");
                IMsgDic.Add(ItemType.micConnector, "UiLog_Function_Microphone_connector_failure");
                IMsgDic.Add(ItemType.power, "UiLog_Function_Unit_power_abnormality");
                IMsgDic.Add(ItemType.talkSw, "UiUnitStatus_Item_TalkSwFailure");
                IMsgDic.Add(ItemType.emergencySw, "UiUnitStatus_Item_EmergencySwFailure");
                IMsgDic.Add(ItemType.bodyRmAudio, "UiUnitStatus_Item_AbnormalBodyRmAudio");

            }

            /// <summary>
            /// 項目名取得
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→
            /// 　内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)→上段の ( RM 1 / RM 2 / RM 3 / RM 4 / RM 5 / RM 6 / RM 7 / RM 8 )ボタンをクリック　での表示を参照</remarks>
            public static string getString(ItemType type)
            {
                // This throws for an ItemType cast from an int outside 0..9.
                return getItemString(ResourceService.GetString(IMsgDic[type]));
            }

            /// <summary>
            /// 項目表示可否
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→
            /// 　内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)→上段の ( RM 1 / RM 2 / RM 3 / RM 4 / RM 5 / RM 6 / RM 7 / RM 8 )ボタンをクリック
            /// </remarks>
            public static Visibility getVisibility(ItemType type)
            {
                // This always returns Hidden for every RM detail item.
                return Visibility.Hidden;
            }
        }

        /// <summary>
        /// RMエラー状態
        /// </summary>
        /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→
        /// 　内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)→上段の ( RM 1 / RM 2 / RM 3 / RM 4 / RM 5 / RM 6 / RM 7 / RM 8 )ボタンをクリック</remarks>
        [Flags]
        public enum RmErrorState
        {
            /// <summary>
            /// エラーなし
            /// </summary>
            none = 0,
            /// <summary>
            /// RM接続無し
            /// </summary>
            rmConnectNon = 1 << 0,
            /// <summary>
            /// RM接続オーバ
            /// </summary>
            rmConnectOver = 1 << 1,
            /// <summary>
            /// RM-IDの重複
            /// </summary>
            rmIdDuplication = 1 << 2,
            /// <summary>
            /// RM接続エラー
            /// </summary>
            rmConnectError = 1 << 3,
            /// <summary>
            /// 機器起動異常
            /// </summary>
            rmStartError = 1 << 4,
            /// <summary>
            /// ユニット情報異常
            /// </summary>
            rmUnitError = 1 << 5,
            /// <summary>
            /// RM NO.異常
            /// </summary>
            rmNumberError = 1 << 6,
            /// <summary>
            /// マイク素子異常
            /// </summary>
            micElementError = 1 << 7,
            /// <summary>
            /// マイク接続部分異常
            /// </summary>
            micConnectorError = 1 << 8,
            /// <summary>
            /// 電源異常
            /// </summary>
            powerError = 1 << 9,
            /// <summary>
            /// トークSW異常
            /// </summary>
            talkSwError = 1 << 10,
            /// <summary>
            /// 非常放送SW異常
            /// </summary>
            emergencySwError = 1 << 11,
            /// <summary>
            /// 本体Rm音声異常
            /// </summary>
            bodyRmAudioError = 1 << 12
            
        }
    /// <summary>
            /// エラー状態(システム)
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)上段
            /// を参照</remarks>
            [Flags]
            public enum SystemErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// 設定データ異常
                /// </summary>
                settingDataError = 1 << 0,
                /// <summary>
                /// ユニット異常
                /// </summary>
                unitError = 1 << 1,
                /// <summary>
                /// アナログリンクコネクタ異常
                /// </summary>
                analogLinkError = 1 << 2,
                /// <summary>
                /// LANコネクタ 1異常
                /// </summary>
                lanConnector1Error = 1 << 4,
                /// <summary>
                /// LANコネクタ 2異常
                /// </summary>
                lanConnector2Error = 1 << 5,
                /// <summary>
                /// 接続異常
                /// </summary>
                connectError = 1 << 6,
                /// <summary>
                /// 機器内部異常
                /// </summary>
                unitInnerError = 1 << 7,
                /// <summary>
                /// ユニット電源異常
                /// </summary>
                unitPowerError = 1 << 8
            }
            
            /// <summary>
            /// コントロール入力系統エラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ControlInputErrorState
            {
                /// <summary>
                /// This enum is not marked Flags: none is 0 and error is 1, so it records one state
                /// only.
                /// </summary>
                none, error
            }
                    
            /// <summary>
            /// 外部機器入力系統エラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum ExternalInputErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// 接続エラー
                /// </summary>
                connectError = 1 << 0
            }
    
            /// <summary>
            /// STB入力系統エラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum StbInputErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
            /// <summary>
            /// 接続エラー
            /// </summary>
            connectError = 1 << 0
            }
      
            /// <summary>
            /// DS系統エラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            [Flags]
            public enum DsErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// DSリンクコネクタ異常
                /// </summary>
                dsLinkConnectorError = 1 << 0,
                /// <summary>
                /// 充電回路異常
                /// </summary>
                chargingCircuitError = 1 << 2,
                /// <summary>
                /// バッテリー異常
                /// </summary>
                abnormalBatteryError = 1 << 3,
                /// <summary>
                /// DC電源異常
                /// </summary>
                dcPowerFailureError = 1 << 4
            }
        
            /// <summary>
            /// SV-AMP系統エラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum SvAmpErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// 接続エラー
                /// </summary>
                connectError = 1 << 0
            }

            /// <summary>
            /// SP系統エラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum SpErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// SPショートエラー
                /// </summary>
                shortCircuitError,
                /// <summary>
                /// SP断線エラー
                /// </summary>
                openError,
                /// <summary>
                /// SP地絡エラー
                /// </summary>
                earthError,
                /// <summary>
                /// 負荷インピーダンス設定エラー
                /// </summary>
                impSettingError,
                /// <summary>
                /// SPショート断線エラー
                /// </summary>
                ShortOpenError,

            }
            
            /// <summary>
            /// SP地絡エラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum SpEarthErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// 漏洩エラー
                /// </summary>
                leakageError
                
            }
            
            /// <summary>
            /// パワーアンプエラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            [Flags]
            public enum PmErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// 放送（ユニキャスト・ch1）異常
                /// </summary>
                pmUnicastCh1Error = 1 << 0,
                /// <summary>
                /// 放送（ユニキャスト・ch2）異常
                /// </summary>
                pmUnicastCh2Error = 1 << 1,
                /// <summary>
                /// 放送（ユニキャスト・ch3）異常
                /// </summary>
                pmUnicastCh3Error = 1 << 2,
                /// <summary>
                /// 放送（ユニキャスト・ch4）異常
                /// </summary>
                pmUnicastCh4Error = 1 << 3,
                /// <summary>
                /// 放送（ユニキャスト・ch5）異常
                /// </summary>
                pmUnicastCh5Error = 1 << 4,
                /// <summary>
                /// 放送（ユニキャスト・ch6）異常
                /// </summary>
                pmUnicastCh6Error = 1 << 5,
                /// <summary>
                /// 放送（ユニキャスト・ch7）異常
                /// </summary>
                pmUnicastCh7Error = 1 << 6
            }
            
            /// <summary>
            /// NXエラー
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            [Flags]
            public enum NxErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// Bits 0..15 match the NxDetail.ItemType order. soundFile n is 1 &lt;&lt; (n + 7),
                /// so soundFile1Error is 256 and soundFile8Error is 32768. The value fits in 16
                /// bits, with a maximum of 65535.
                /// </summary>
                dc24vError = 1 << 0,
                dc12VError = 1 << 1,
                inputAudio1chError = 1 << 2,
                inputAudio2chError = 1 << 3,
                outputSound1chError = 1 << 4,
                outputSound2chError = 1 << 5,
                inputControl8chError = 1 << 6,
                nicError = 1 << 7,
                soundFile1Error = 1 << 8,
                soundFile2Error = 1 << 9,
                soundFile3Error = 1 << 10,
                soundFile4Error = 1 << 11,
                soundFile5Error = 1 << 12,
                soundFile6Error = 1 << 13,
                soundFile7Error = 1 << 14,
                soundFile8Error = 1 << 15
            }

            /// <summary>
            /// 内蔵モデルVX-3000のアイソレーター
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            [Flags]
            public enum ImErrorState
            {
                /// <summary>
                /// エラーなし
                /// </summary>
                none = 0,
                /// <summary>
                /// IM接続無し
                /// </summary>
                imConnectNon = 1 << 0,
                /// <summary>
                /// IM接続オーバー
                /// </summary>
                imConnectOver = 1 << 1,
                /// <summary>
                /// IM-IDの重復
                /// </summary>
                imIdDuplication = 1 << 2,
                /// <summary>
                /// ユニット異常
                /// </summary>
                imUnitError = 1 << 4,
                /// <summary>
                /// IM内部通信異常
                /// </summary>
                imInternalCommunicationError = 1 << 5,
                /// <summary>
                /// IM内部電源異常
                /// </summary>
                imInternalPowerError = 1 << 6,
                /// <summary>
                /// SPline1異常
                /// </summary>
                imSpLine1Error = 1 << 8,
                /// <summary>
                /// SPline2異常
                /// </summary>
                imSpLine2Error = 1 << 9,
                /// <summary>
                /// SPline3異常
                /// </summary>
                imSpLine3Error = 1 << 10,
                /// <summary>
                /// SPline4異常
                /// </summary>
                imSpLine4Error = 1 << 11,
                /// <summary>
                /// SPline5異常
                /// </summary>
                imSpLine5Error = 1 << 12,
                /// <summary>
                /// SPline6異常
                /// </summary>
                imSpLine6Error = 1 << 13,
                /// <summary>
                /// SPline7異常
                /// </summary>
                imSpLine7Error = 1 << 14,
                /// <summary>
                /// SPline8異常
                /// </summary>
                imSpLine8Error = 1 << 15
            }

            /// <summary>
            /// ミキサー:オーディオモニタリングスルー設定
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum GeneralBroadcastType
            {
                /// <summary>
                /// basePattern is 0 and generalBroadcastPattern is 1. These are single values, not
                /// flags.
                /// </summary>
                basePattern, generalBroadcastPattern
            }
            
            /// <summary>
            /// 【放送権】 放送権中
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum EmergencyBroadcastType
            {
                /// <summary>
                /// emergencySequence is 0 and emergencyPattern is 1. These are single values, not
                /// flags.
                /// </summary>
                emergencySequence, emergencyPattern
            }
           
            /// <summary>
            /// 音声入力Push放送設定（※[停止]時、ピンクアイコンで表示
            /// </summary>
            /// <remarks>「機材状態設定(Unit Status Settings)」ウィンドウ→「機材状態(Unit Status)」→「内蔵モデルVX-3000(Client Unit VX-3000)」→内蔵モデルVX-3000詳細画面(Client Unit VX-3000 Detail)中段
            /// を参照</remarks>
            public enum GeneralBroadcastState
            {
                /// <summary>
                /// stop is 0, so a default-initialised field reads as stop.
                /// </summary>
                stop, play
            }
  
            /// <summary>
            /// システム:音声入力系統[停止]時、ピンクアイコンで表示※([再生・停止]共通運用・どちらか選択)
            /// </summary>
            public enum InputBroadcastingType
            {
                /// <summary>
                /// 一般
                /// </summary>
                general,
                /// <summary>
                /// 基本
                /// </summary>
                bgm,
                /// <summary>
                /// 警報
                /// </summary>
                alert,
                /// <summary>
                ///  避難
                /// </summary>
                evacuate,
                /// <summary>
                /// 復旧
                /// </summary>
                restore,
                /// <summary>
                /// 補助１
                /// </summary>
                auxGeneral,
                /// <summary>
                /// 補助２
                /// </summary>
                auxBgm,
                /// <summary>
                /// 音声無し
                /// </summary>
                none

            }

            /// <summary>
            /// システム:端子状態
            /// </summary>
            [Flags]
            public enum TerminalType
            {
                /// <summary>
                /// 0 &lt;&lt; 0 is 0. HasFlag(initState) is therefore true for every value, so test
                /// for equality instead.
                /// </summary>
                initState = 0 << 0,
                /// <summary>
                /// The states combine. For example, physicalMake | logicalEnable is 2 | 4 = 6.
                /// </summary>
                disableState = 1 << 0,
                physicalMake = 1 << 1,
                logicalEnable = 1 << 2
            }
            
            /// <summary>
            /// This enum carries no explicit values, so stored ints follow the declaration order:
            /// eVx is 0 and eNx is 1.
            /// </summary>
            public enum OutputUnitType
            {
                eVx, eNx
            }
            
            public enum InputSoundType
            {
                /// <summary>
                /// Ordinals follow declaration order from 0 to 3.
                /// </summary>
                ev, audioIn, rm, nx
            }
    
            /// <summary>
            /// ボタンタイプ
            /// </summary>
            public enum ButtonType
            {
                /// <summary>
                /// The values follow declaration order: correct is 0 and error is 1.
                /// </summary>
                correct,
                error
            }
            
            /// <summary>
            ///　状態
            /// </summary>
            public enum StatusType
            {
                /// <summary>
                /// These are the keys of SMessageDic. A new member needs a matching Add, or
                /// getString throws.
                /// </summary>
                correct,
                normal,
                error
            }
            
            /// <summary>
            /// 表示タイプ
            /// </summary>
            public enum ConfigurationType
            {
                /// <summary>
                /// These are the keys of CMessageDic. A new member needs a matching Add, or
                /// getString throws.
                /// </summary>
                none,
                used,
                unused
            }
           
            /// <summary>
            ///ブロードキャスティングのユニット
            /// </summary>
            public enum BroadcastingUnitType
            {
                /// <summary>
                /// Ordinals follow declaration order from 0, ending with rm at 4.
                /// </summary>
                vx3004F, vx3008F, vx3016F, nx,rm
            }
            
            /// <summary>
            /// 放送設備手動のゆにっと判断
            /// </summary>
            public enum eUnitType
            {
                /// <summary>
                /// None is last (4) and is the value UnitTypeName falls back for. Inserting members
                /// earlier shifts the stored ints.
                /// </summary>
                eVx3004F, eVx3008F, eVx3016F, eNx300, None
            }
            
            public enum CurrentUnitStateType
            {
                /// <summary>
                /// getting and none come first and produce an empty button name in
                /// UnitStateButtonName.
                /// </summary>
                getting,
                none,
                error,
                difference,
                correnct
            }
        }
}
