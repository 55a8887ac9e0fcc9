/*
 * Edits which recipients belong to each mailing list in the settings document held by XDocMan.
 * DataSource is the DataContext: it builds the list-number and recipient lists, binds
 * previous/next, select-all, copy and paste commands on the owning control, and refreshes its
 * bindings when the control becomes visible. Each RecipientData reads and writes one character of
 * the selected list's Recipient attribute, a '0'/'1' string in which the rightmost character
 * belongs to recipient ID 0. Clearing the last flag of a list that a failure pattern sends to asks
 * for confirmation before writing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;

using ResourceServiceLib;
using MelraRel.Utility;
	
namespace MelraRel
{
	/// <summary>
	/// MailSetting_ML.xaml の相互作用ロジック
	/// </summary>
	public partial class MailSetting_ML : UserControl
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public MailSetting_ML()
		{
			InitializeComponent();
			DataContext = new DataSource(this);
		}

		/// <summary>
		/// メーリングリストIDの設定
		/// </summary>
		/// <param name="no">ID</param>
		public void SetMailingListID(int no)
		{
			// The PatternNo setter ignores numbers outside PatternNoList, so an out-of-range
			// number leaves the current list selected.
			if (DataContext is DataSource ds)
			{
				ds.PatternNo = no.ToString();
			}
		}

		/// <summary>
		/// 宛先リスト
		/// </summary>
		public class RecipientData : INotifyPropertyChanged
		{
			/// <summary>
			/// Each row reads ds_.PatternNo on every access, so the same rows show whichever list
			/// is currently selected.
			/// </summary>
			public DataSource ds_;
			public RecipientData(int id, DataSource ds) { ds_ = ds; ID = id; }

			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// ID
			/// </summary>
			public int ID { get; }

			/// <summary>
			/// No
			/// </summary>
			public int No => ID + 1;

			/// <summary>
			/// 選択
			/// </summary>
			public bool Checked
			{
				get
				{
					string recipient = XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/MailNotice/MailingList[@ID ='{ds_.PatternNo}']", "Recipient", AppConst.MLRecipientDefault);

					// The raw, unpadded string is indexed from the right, so a short value still
					// works: with "101", ID 0 reads index 2 and is checked, and an ID at or beyond
					// the length is unchecked.
					return ID < recipient.Length && recipient[recipient.Length-ID-1]=='1';
				}
				set
				{
					// Checking a recipient with no address writes nothing; the change notification
					// at the end makes the binding fall back to the stored value.
					if (value == false || IsEnable == true)
					{
						// The value is padded on the left with '0' and cut to exactly
						// MailingListIDCount characters, so the position computed next is always
						// in range.
						char[] recipient = XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/MailNotice/MailingList[@ID ='{ds_.PatternNo}']", "Recipient", AppConst.MLRecipientDefault).PadLeft(AppConst.MailingListIDCount, '0').Substring(0, AppConst.MailingListIDCount).ToCharArray();

						// This is the index from the left; if MailingListIDCount were 8, ID 2
						// would map to index 5.
						int position = AppConst.MailingListIDCount - 1 - ID;
						var isAllClear = value == false;
						if (isAllClear)
						{
							for (int i = 0; i < recipient.Length && isAllClear; i++)
							{
								if (i != position)
								{
									// isAllClear stays true only if every other flag is '0',
									// meaning this uncheck would empty the list.
									isAllClear = recipient[i] == '0';
								}
							}

							if (isAllClear)
							{
								// Confirmation is needed only when some failure pattern sends its
								// mail to this mailing list.
								if (XDocMan.Instance.Vxd.FailurePattern.Values.Any(x => x.FailureMailNotice?.SendKind == DataClass.MailSendKind.MailingList && x.FailureMailNotice.SendTo.ToString() == ds_.PatternNo) == true)
								{
									if (MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgSettingChangeOk, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
									{
										// On cancel nothing is written, and the notification is
										// queued on the dispatcher so the checkbox reloads the
										// unchanged value after this setter returns.
										Application.Current.Dispatcher.BeginInvoke(new Action(() => { RaisePropertyChanged("Checked"); }));
										return;
									}
								}
							}

						}

						// If no element is returned, the write is skipped but the notification
						// below still runs.
						var attr = XDocMan.Instance.InitMailNotice_MailingList(ds_.PatternNo, out var isInitialized);
						if (attr != null)
						{
							recipient[position] = value ? '1' : '0';
							attr.SetAttributeValue("Recipient", new string(recipient));

							if (isAllClear)
							{
								// Once a list is emptied, ResetMailingList is also applied to it.
								XDocMan.Instance.ResetMailingList(ds_.PatternNo);
							}

							XDocMan.Instance.IsModified = true;
						}

					}

					RaisePropertyChanged("Checked");
				}
			}

			/// <summary>
			/// 名称
			/// </summary>
			public string Name => XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/MailNotice/MailAddress/Recipient[@ID='{ID}']", "Name", string.Empty);
			/// <summary>
			/// アドレス
			/// </summary>
			public string Address
			{
				get
				{
					if (Address_ == null)
					{
						// The address is read once and cached in Address_ until Reset; an empty
						// attribute or a null decryption result gives an empty string.
						var enc = XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/MailNotice/MailAddress/Recipient[@ID='{ID}']/RecipientAddress","Address", string.Empty);
						if (string.IsNullOrEmpty(enc))
						{
							Address_ = string.Empty;
						}
						else
						{
							Address_ = Cryptgraphy.Decrypt(enc) ?? string.Empty;
						}
					}
					return Address_;
				}
			}
			private string Address_ = null;
			/// <summary>
			/// 有効なアドレス一覧か
			/// </summary>
			public bool IsEnable => string.IsNullOrEmpty(Address) == false;

			/// <summary>
			/// リセット
			/// </summary>
			public void Reset()
			{
				Address_ = null;
				// An empty property name tells WPF bindings that every property of this row has
				// changed.
				RaisePropertyChanged("");
			}

			/// <summary>
			/// プロパティ更新通知
			/// </summary>
			/// <param name="property">プロパティ名</param>
			public void RaisePropertyChanged(string property = "")
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
			}
		}

		public class DataSource : DataSourceBase
		{
			/// <summary>
			/// Kept so Dispose can unsubscribe the visibility handler from the control.
			/// </summary>
			private MailSetting_ML owner_ = null;

			/// <summary>
			/// コピー領域
			/// </summary>
			private char[] copiedData_ = null;
			/// <summary>
			/// メール設定の有効／無効
			/// </summary>
			public bool IsMailEnable => XDocMan.Instance.IsExist($"//VX3000System/SystemPreset/MailNotice[@MailNoticeEnable='{AppConst.Use}']");
            /// <summary>
            /// 名称
            /// </summary>
            public string PatternName
            {
				// If the list has no Name attribute, a default name built from the list number is
				// shown.
				get => XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/MailNotice/MailingList[@ID ='{PatternNo}']", "Name", DefaultElement.GetName(DefaultElement.eNames.eMailingList,PatternNo));
                set
                {
                    // A null value writes nothing, but the notification still lets the binding
                    // reload the stored name.
                    if (value is { })
                    {
                        var attr = XDocMan.Instance.InitMailNotice_MailingList(PatternNo, out var isInitialized);
                        if (attr != null)
                        {
                            attr.SetAttributeValue("Name", value);
                            XDocMan.Instance.IsModified = true;
                        }

                    }
                    RaisePropertyChanged(nameof(PatternName));
                }
            }

			/// <summary>
			/// パターンNo
			/// </summary>
			private string patternNo_ = null;
            public string PatternNo
            {
                get
                {
					if(string.IsNullOrEmpty(patternNo_))
					{
						// With no selection yet, the first list number ("0") is used.
						patternNo_ = PatternNoList.FirstOrDefault().Value;
					}
					return patternNo_;
                }
                set
                {
					if (PatternNoList.Any(x => x.Value == value))
					{

						// The new list is selected and refresh reloads every bound value for it.
						patternNo_ = value;
						refresh();
					}
                }
            }

			/// <summary>
			///　パターンNo一覧
			/// </summary>
			public List<KeyValuePair<string, string>> PatternNoList { get; }

			/// <summary>
			/// 宛先一覧
			/// </summary>
			public List<RecipientData> RecipientSource { get; }


			/// <summary>
			/// コンストラクタ
			/// </summary>
			/// <param name="owner">オーナー</param>
			public DataSource(MailSetting_ML owner)
            {
				// Unsubscribed again in Dispose.
				owner.IsVisibleChanged += IsVisibleChanged;

				// The commands are bound on the owning control so they are handled when they are
				// routed through it.
				owner.CommandBindings.Add(new CommandBinding(ApplicationContext.PrevNoClicked, PrevNoCmdExecuted, this.PrevNoCmdCanExecuted));
				owner.CommandBindings.Add(new CommandBinding(ApplicationContext.NextNoClicked, NextNoCmdExecuted, this.NextNoCmdCanExecuted));
				owner.CommandBindings.Add(new CommandBinding(ApplicationContext.AllClicked, AllCmdExecuted));
				owner.CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, CopyCmdExecuted));
				owner.CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, PasteCmdExecuted, PasteCmdCanExecuted));

				// PatternNoList pairs the display text "1".."N" with list IDs "0".."N-1", where N
				// is MailingListIDCount, so a list ID equals its index in the list.
				owner_ = owner;
				//No一覧
				PatternNoList = Enumerable.Range(0, AppConst.MailingListIDCount).Select(x => new KeyValuePair<string, string>("" + (x + 1), "" + x)).ToList();
				//宛先一覧
				RecipientSource = Enumerable.Range(AppConst.MailRecipientIDRangeStart, AppConst.MailRecipientIDCount).Select(x => new RecipientData(x,this)).ToList();
				//最上位の番号を選択する
				patternNo_ = PatternNoList.FirstOrDefault().Value;
			}




			// 前のNoへ移動
			public void PrevNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
            {
                // The parameter is the current index n; moving back needs n at least 1, so for n=3
                // the list at index 2 is selected.
                if(int.TryParse(e?.Parameter?.ToString(),out int n) && 0< n && n < PatternNoList.Count)
                {
					PatternNo = PatternNoList[n - 1].Value;
                }
            }
			// 次のNoへ移動
			public void NextNoCmdExecuted(object sender, ExecutedRoutedEventArgs e)
			{
				// Moving forward needs n+1 below the count, so the last list cannot go further.
				if (int.TryParse(e?.Parameter?.ToString(), out int n) && 0 <= n && n + 1 < PatternNoList.Count)
				{
					PatternNo = PatternNoList[n + 1].Value;
				}
			}
            /// <summary>
            /// 選択項目をコピーする
            /// </summary>
            public void CopyCmdExecuted(object sender, ExecutedRoutedEventArgs e)
			{
				// The copy is a padded snapshot of exactly MailingListIDCount flags, taken from
				// the leftmost characters.
				copiedData_ = XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/MailNotice/MailingList[@ID ='{PatternNo}']", "Recipient", AppConst.MLRecipientDefault).PadLeft(AppConst.MailingListIDCount, '0').ToCharArray(0, AppConst.MailingListIDCount);
			}
			/// <summary>
			/// 選択項目へ貼り付ける
			/// </summary>
			public void PasteCmdExecuted(object sender, ExecutedRoutedEventArgs e)
			{
				if (pasteCmdCanExecuted() == true)
				{
					// With validation on, flags of recipients without an address are cleared
					// before writing.
					setBitFlags(copiedData_, true);
				}
			}
			public void PrevNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
			{
				// Because list IDs equal their indices, the parsed PatternNo is the current
				// position.
				e.CanExecute = int.TryParse(PatternNo, out int n) && 0 < n;
			}
			public void NextNoCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
			{
				e.CanExecute = int.TryParse(PatternNo, out int n) && n + 1 < PatternNoList.Count;
			}

			/// <summary>
			/// 一括変更
			/// </summary>
			public void AllCmdExecuted(object sender, ExecutedRoutedEventArgs e)
			{
				using (var wait = new WaitCursor())
				{
					char[] flags = XDocMan.Instance.GetAttr($"//VX3000System/SystemPreset/MailNotice/MailingList[@ID ='{PatternNo}']", "Recipient", AppConst.MLRecipientDefault).PadLeft(AppConst.MailingListIDCount, '0').ToCharArray(0, AppConst.MailingListIDCount);

					// This query is deferred, so it is evaluated again each time it is used below.
					var currFlagPositions = RecipientSource.Where(x => x.IsEnable).Select(x => AppConst.MailingListIDCount - 1 - x.ID);

					// If any recipient with an address is unchecked, all of them get checked;
					// otherwise all get cleared. For example, flags ending in "10" with IDs 0 and
					// 1 enabled: ID 0 is '0', so both become '1'.
					bool isCheckNew = currFlagPositions.Any(x => flags[x] == '0');
					// Every flag starts at '0', so recipients without an address always end up
					// unchecked.
					flags = Enumerable.Repeat('0', AppConst.MailingListIDCount).ToArray();
					if (isCheckNew == true)
					{
						foreach (var pos in currFlagPositions)
						{
							flags[pos] = '1';
						}
					}
					// No validation is needed because only positions of recipients with an address
					// were set.
					setBitFlags(flags, false);
				}
			}

			/// <summary>
			/// ビットフラグの設定
			/// </summary>
			/// <param name="bits">ビットフラグ（左端が上位）</param>
			/// <param name="validate">信頼性チェック</param>
			/// <returns>成功</returns>
			private bool setBitFlags(char[] bits, bool validate)
			{
				if (validate == true)
				{
					// This writes into the passed array itself, so a paste also changes
					// copiedData_.
					foreach (int pos in RecipientSource.Where(x => x.IsEnable == false).Select(x => AppConst.MailingListIDCount - 1 - x.ID))
					{
						bits[pos] = '0';
					}
				}

				bool isAllClear = bits.All(x => x == '0');

				// As in the Checked setter, an empty result for a list used by a failure pattern
				// needs confirmation; on cancel it returns false before anything is written.
				if (isAllClear==true)
				{
					if (XDocMan.Instance.Vxd.FailurePattern.Values.Any(x => x.FailureMailNotice?.SendKind == DataClass.MailSendKind.MailingList && x.FailureMailNotice.SendTo.ToString() == PatternNo) == true)
					{
						if (MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgSettingChangeOk, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
						{
							return false;
						}
					}
				}

				var attr = XDocMan.Instance.InitMailNotice_MailingList(PatternNo, out var isInitialized);
				if (attr != null)
				{
					attr.SetAttributeValue("Recipient", new string(bits));
					if (isAllClear)
					{
						XDocMan.Instance.ResetMailingList(PatternNo);
					}
					XDocMan.Instance.IsModified = true;

					// Every row is notified because any number of flags may have changed.
					foreach (var rd in RecipientSource)
					{
						rd.RaisePropertyChanged("Checked");
					}
				}

				return true;
			}

			/// <summary>
			/// 貼り付けchecked
			/// </summary>
			public void PasteCmdCanExecuted(object sender, CanExecuteRoutedEventArgs e)
			{
				e.CanExecute = pasteCmdCanExecuted();
			}
			/// <summary>
			/// 貼り付けchecked
			/// </summary>
			private bool pasteCmdCanExecuted()
			{
				// Paste becomes available once Copy has run at least once.
				return copiedData_ is { };
			}

			/// <summary>
			/// refresh
			/// </summary>
			private void refresh()
			{
				RaisePropertyChanged(nameof(IsMailEnable));
				RaisePropertyChanged(nameof(PatternNo));
				RaisePropertyChanged(nameof(PatternName));
				foreach(var data in RecipientSource)
				{
					// Reset clears each row's cached address so it is read and decrypted again for
					// the current data.
					data.Reset();
				}
			}

            protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
            {
				// Only changes raised by ApplicationContext while the control is visible trigger a
				// reload.
				if (ownerIsVisible && sender is ApplicationContext)
				{
					refresh();
				}
			}
			protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
            {
				refresh();
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing)
				{
					// Undoes the subscription made in the constructor before the base class
					// disposes.
					owner_.IsVisibleChanged -= IsVisibleChanged;
				}
				base.Dispose(disposing);
			}
		}
	}
}
