/*
 * Provides the settings dialog for one RM unit in the XDocMan.Temp document. The constructor
 * resets the temporary document with false before building the view, and the DataSource reads the
 * unit's Model attribute once to pick the window title. The OK button runs DoOk, which adds or
 * removes the RM-500 settings element to match the model. If the temporary document then reports a
 * modification, it is reset with true. Closing the window resets it with false again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace MelraRel
{
    /// <summary>
    /// RM設定ウィンドウ
    /// </summary>
    public partial class RMConfig : Window
    {
        /// <summary>
        /// UnitID and RmID pick the RMUnit element that the DataSource reads and edits.
        /// </summary>
        public RMConfig(string UnitID, string RmID)
        {
            XDocMan.TempReset(false);
            InitializeComponent();

            this.DataContext = new DataSource(UnitID, RmID);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
            {
                using (new WaitCursor())
                {
                    // A false result from DoOk, or a DataContext that is not a DataSource, returns
                    // here and leaves the window open.
                    if ((DataContext as DataSource)?.DoOk() != true)
                {
                    return;
                }

                    // The reset with true only runs when the OK path changed the temporary
                    // document.
                    if (XDocMan.Temp.IsModified)
                    {
                        XDocMan.TempReset(true);
                    }
                }

                Close();
            }

            /// <summary>
            /// Runs for every close, including after the OK path, so the temporary document is
            /// reset with false each time the dialog goes away.
            /// </summary>
            private void Window_Closed(object sender, EventArgs e)
            {
                XDocMan.TempReset(false);
            }

            public class DataSource : DataSourceBase
            {
                /// <summary>
                /// 装置ID
                /// </summary>
                public string UnitID { get; set; }

                /// <summary>
                /// RM-ID
                /// </summary>
                public string RMUnitID { get; set; }
                
                /// <summary>
                /// 設定ウィンド名
                /// </summary>
                public string Title { get; set; }


                public DataSource(string unitID, string rmUnitID)
                {
                    UnitID = unitID;
                    RMUnitID = rmUnitID;

                    // A missing element or attribute yields the empty default, so the generic
                    // settings title is used.
                    string Model = XDocMan.Temp.GetAttr("//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='" + UnitID + "']/RMUnit[@ID='" + RMUnitID + "']", "Model", "");

                    string wTitleName = ResourceServiceLib.Properties.Resources.UiEqu_RmConfigSetting;
                    // For example, the RM-500 model constant selects the UiEqu_RM_500 text, and an
                    // unknown model keeps the generic title.
                    if(Model == AppConst.RmModel_200SF)
                    {
                          wTitleName = ResourceServiceLib.Properties.Resources.UiEqu_RM_200SF;
                    }
                    else if(Model == AppConst.RmModel_300X)
                    {
                             wTitleName = ResourceServiceLib.Properties.Resources.UiEqu_RM_300X;
                    }
                    else if(Model == AppConst.RmModel_500)
                    {
                        wTitleName = ResourceServiceLib.Properties.Resources.UiEqu_RM_500;
                    }
                    // For RM ID "2" this gives the model text followed by "(ID:2)".
                    Title = wTitleName + "(ID:" + RMUnitID + ")";
                }

                /// <summary>
                /// Always returns true. An RM-500 model gets its RM-500 child initialised, and any
                /// other model has that child removed if present.
                /// </summary>
                public bool DoOk()
                {
                    if(XDocMan.Temp.XRMUnit(UnitID, RMUnitID, "Model") == AppConst.RmModel_500)
                    {
                        bool isAdd;
                        XDocMan.Temp.InitUnitConfig_VX3000Unit_RMUnit_RM500(UnitID, RMUnitID, out isAdd);
                    }
                    else
                    {
                        XDocMan.Temp.XRM500(UnitID, RMUnitID)?.Remove();
                    }
                    return true;
                }
            }
        }
}
