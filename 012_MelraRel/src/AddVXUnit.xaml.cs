/*
 * Adds VX-3000 units of a chosen model under the lowest free IDs. It validates the count, picks
 * the free IDs and has ChangeVxModel create each unit, recording the IDs that succeed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace MelraRel
{
    /// <summary>
    /// VX-3000本体の追加
    /// 選んだ型番の本体を、空いているIDの小さい順に指定台数(VXUnitMaxまで)追加します。
    /// </summary>
    public partial class AddVXUnit : Window
    {
        /// <summary>
        /// 追加した本体のID (追加しなかった時は空)
        /// </summary>
        public HashSet<string> AddedVxUnit { get; } = new HashSet<string>();

        public AddVXUnit()
        {
            InitializeComponent();
            KeyValuePair<string, string>[] models = new[] { AppConst.VXModel_3004, AppConst.VXModel_3008, AppConst.VXModel_3016 }
                .Select(x => new KeyValuePair<string, string>(AppConst.UnitModelName(x), x)).ToArray();
            model_.ItemsSource = models;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            string text = count_.Text;
            string model = model_.SelectedValue as string;
            // A count that is not a positive number, or a missing model, leaves the dialog open.
            if (!int.TryParse(text, out int count) || count <= 0 || model == null)
            {
                return;
            }
            var used = new HashSet<string>(XDocMan.Instance.XVX3000Unit().Select(x => x.Attribute("ID")?.Value));
            // The count is capped by the free slots: with 3 IDs used and 10 requested, at most
            // VXUnitMax minus 3 are taken, and Max keeps the count from going below 0.
            var ids = Enumerable.Range(0, AppConst.VXUnitMax).Select(x => x.ToString()).Where(x => !used.Contains(x))
                .Take(System.Math.Max(0, System.Math.Min(count, AppConst.VXUnitMax - used.Count)));
            foreach (var id in ids)
            {
                // ChangeVxModel adds the default unit tag when no unit has the ID.
                if (XDocMan.Instance.ChangeVxModel(id, model, true))
                {
                    AddedVxUnit.Add(id);
                }
            }
            if (AddedVxUnit.Any())
            {
                XDocMan.Instance.IsModified = true;
            }
            // DialogResult is true even when nothing was added; AddedVxUnit shows what was added.
            DialogResult = true;
            Close();
        }
    }
}
