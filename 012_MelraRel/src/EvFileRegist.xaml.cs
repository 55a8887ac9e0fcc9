/*
 * A WPF user control that lists a fixed number of numbered sound-file slots and lets the user add
 * a wav file to a slot (by file dialog or by dropping files on a row), delete it, or preview it.
 * The constructor creates one DataSource, binds the three routed commands to its handlers, and
 * subscribes to its two events: listUpdate_ refreshes the grid and mediaOp_ drives the control's
 * media player. DataSource keeps no row data of its own; each EvFileData property reads or writes
 * a SyllableData element through XDocMan on every access, so the grid must be refreshed after the
 * document changes. Before a slot is changed or deleted, the handlers first send a Close media
 * operation.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;

namespace MelraRel
{
	public partial class EvFileRegist : System.Windows.Controls.UserControl
	{

		public static readonly System.Windows.Input.RoutedCommand AddEvFile = new System.Windows.Input.RoutedCommand();

		public static readonly System.Windows.Input.RoutedCommand DeleteEvFile = new System.Windows.Input.RoutedCommand();

		public static readonly System.Windows.Input.RoutedCommand PlayEvFile = new System.Windows.Input.RoutedCommand();

		public EvFileRegist()
		{
			this.InitializeComponent();


			MelraRel.EvFileRegist.DataSource dataSource = new MelraRel.EvFileRegist.DataSource();
			this.IsVisibleChanged += dataSource.IsVisibleChanged;


			this.CommandBindings.Add(new System.Windows.Input.CommandBinding(MelraRel.EvFileRegist.AddEvFile, dataSource.AddEvFileCmdExecuted, dataSource.AddEvFileCmdCanExecuted));

			this.CommandBindings.Add(new System.Windows.Input.CommandBinding(MelraRel.EvFileRegist.DeleteEvFile, dataSource.DeleteEvFileCmdExecuted, delegate (object s, System.Windows.Input.CanExecuteRoutedEventArgs e)
			{
				// Deleting is enabled only for an installer logon, whatever the slot.
				e.CanExecute = Helper.UserLogonManager.Ins.IsInstaller;
			}));

			// No CanExecute handler is given, so Play is never disabled by the command system;
			// PlayEvFileCmdExecuted itself skips slots with no SyllableData.
			this.CommandBindings.Add(new System.Windows.Input.CommandBinding(MelraRel.EvFileRegist.PlayEvFile, dataSource.PlayEvFileCmdExecuted));


			dataSource.listUpdate_ += delegate (object sender, System.EventArgs e)
			{
				if (this.dataGrid_ != null)
				{
					// Rows read their values from the XML on each get, so Items.Refresh is what
					// makes the grid show changed names, volumes and visibility.
					System.Windows.Controls.DataGrid dataGrid = this.dataGrid_;
					if (dataGrid.Items != null)
					{
						dataGrid.Items.Refresh();
					}
					this.dataGrid_.Focus();
				}
			};

			dataSource.mediaOp_ += delegate (object sender, MediaOpArgs e)
			{
				// The previous cursor is saved so the wait cursor shown during the media call can
				// be put back afterwards.
				System.Windows.Input.Cursor cursor = base.Cursor;
				base.Cursor = System.Windows.Input.Cursors.Wait;
				switch (e.Op)
				{
				case MediaOpArgs.Operation.OpenPlay:
					MediaPlayer.Man.MediaPlayerStop(false);
					// The Uri is built from the path carried in OpenPlay args, which MediaOpArgs
					// fills only for that operation.
					this.mediaPlayer_.Open(new System.Uri(e.Mediapath));
					this.mediaPlayer_.Play();
					break;
				case MediaOpArgs.Operation.Play:
					this.mediaPlayer_.Play();
					break;
				case MediaOpArgs.Operation.Stop:
					this.mediaPlayer_.Stop();
					break;
				case MediaOpArgs.Operation.Close:
					this.mediaPlayer_.Close(false);
					break;
				}
				base.Cursor = cursor;
			};



			// DataContext is set last, after every binding and event is wired. dataGrid__Drop
			// reads this same object back from DataContext.
			base.DataContext = dataSource;
		}



		private void dataGrid__Drop(object sender, System.Windows.DragEventArgs e)
		{
			if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
			{
				string[] array = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
				// Dropped files are sorted by name, ignoring case, so they fill consecutive slots
				// in name order. For example, "b.wav" and "A.wav" dropped on row 3 put A.wav in
				// slot "3" and b.wav in slot "4".
				string[] array2 = (array != null) ? array.OrderBy((string x) => x, StringComparer.OrdinalIgnoreCase).ToArray<string>() : null;
				if (array2 != null && array2.Length > 0)
				{
					System.Windows.Controls.DataGrid dataGrid = sender as System.Windows.Controls.DataGrid;
					System.Windows.Media.HitTestResult hitTestResult = System.Windows.Media.VisualTreeHelper.HitTest(dataGrid, e.GetPosition(dataGrid));
					// The hit test finds the row under the drop point. A drop on headers or empty
					// grid space finds no row and is ignored.
					System.Windows.Controls.DataGridRow row = (hitTestResult != null) ? DataClass.Utility.GetParentElement<System.Windows.Controls.DataGridRow>(hitTestResult.VisualHit) as System.Windows.Controls.DataGridRow : null;
					if (row != null)
					{
						int index = row.GetIndex();
						(base.DataContext as MelraRel.EvFileRegist.DataSource)?.RegistWavFile(index, array2);
					}
				}
			}
		}

		public void dataGrid__DragOver(object sender, System.Windows.DragEventArgs e)
		{
			System.Windows.DragDropEffects dragDropEffects = System.Windows.DragDropEffects.None;
			if (e.Data.GetDataPresent(System.Windows.DataFormats.FileDrop))
			{
				string[] array = e.Data.GetData(System.Windows.DataFormats.FileDrop) as string[];
				// The drop is allowed only when every path ends in ".wav" (any case); other files
				// leave the effect at None.
				if (array != null && array.All((string x) => string.Equals(System.IO.Path.GetExtension(x), ".wav", System.StringComparison.OrdinalIgnoreCase)))
				{
					dragDropEffects = System.Windows.DragDropEffects.All;
					System.Windows.Controls.DataGrid x2 = this.dataGrid_;
					System.Windows.Controls.ScrollViewer scrollViewer = DataClass.Utility.GetChildElement<System.Windows.Controls.ScrollViewer>(x2) as System.Windows.Controls.ScrollViewer;
					if (scrollViewer != null)
					{
						// The edge zone is one sixteenth of the grid height, at least 1, and its
						// outer quarter scrolls faster. With a height of 320, num is 20 and num2
						// is 5. Y = 3 scrolls up by 5, Y = 12 scrolls up by 1, Y = 317 scrolls
						// down by 5, and Y = 305 scrolls down by 1.
						double num = System.Math.Max(x2.ActualHeight / 16.0, 1.0);
						double num2 = num / 4.0;
						System.Windows.Point position = e.GetPosition(x2);
						if (position.Y <= num)
						{
							int num3 = (position.Y < num2) ? 5 : 1;
							scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - (double)num3);
						}
						else if (position.Y >= x2.ActualHeight - num)
						{
							int num4 = (position.Y > x2.ActualHeight - num2) ? 5 : 1;
							scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (double)num4);
						}
					}
				}
			}
			e.Effects = dragDropEffects;
			// Marking the event handled keeps the computed effect from being overridden by other
			// DragOver handlers further along the route.
			e.Handled = true;
		}

		public class DataSource : MelraRel.DataSourceBase
		{
			public event System.EventHandler listUpdate_;

			public event MediaOpArgs.MediaHandler mediaOp_;

			/// <summary>
			/// Holds the slot IDs that emergency-type EV sources use. Null means the set must be
			/// rebuilt; it is cleared whenever the list is rebuilt on visibility or a property
			/// change.
			/// </summary>
			private System.Collections.Generic.HashSet<string> EmgSourceMap_;

			public System.Collections.ObjectModel.ObservableCollection<EvFileRegist.DataSource.EvFileData> EvFiles
			{
				get;
				set;
			}

			protected override void notifyPropertyChanged(object sender, PropertyChangedEventArgs e, bool ownerIsVisible)
			{
				// Changes that arrive while the control is hidden are ignored; notifyToVisible
				// rebuilds the list when the control is shown again.
				if (ownerIsVisible)
				{
					this.EmgSourceMap_ = null;
					this.updateEvFileList();
				}
			}

			protected override void notifyToVisible(object sender, DependencyPropertyChangedEventArgs e)
			{
				this.EmgSourceMap_ = null;
				this.updateEvFileList();
				base.notifyToVisible(sender, e);
			}

			protected void refreshGrid()
			{
				if (this.listUpdate_ != null)
				{
					this.listUpdate_(this, new System.EventArgs());
				}
			}

			public void updateEvFileList()
			{
				// A new collection holds one row per slot, with IDs "0" to SyllableFileMax-1.
				// IsEmgEditable is fixed for each row when it is built and changes only when the
				// list is rebuilt.
				this.EvFiles = new System.Collections.ObjectModel.ObservableCollection<EvFileRegist.DataSource.EvFileData>();
				for (int i = 0; i < AppConst.SyllableFileMax; i++)
				{
					this.EvFiles.Add(new EvFileRegist.DataSource.EvFileData(i)
					{
						IsEmgEditable = this.IsEmgDataEditable(i)
					});
				}

				// The empty property name tells bindings that every property changed, so the grid
				// picks up the new EvFiles collection.
				base.RaisePropertyChanged("");
				this.refreshGrid();
			}

			public void AddEvFileCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
			{
				// Any preview is closed before the dialog opens, so the player does not stay open
				// while the slot's file is replaced.
				this.mediaOp_(this, new MediaOpArgs(MediaOpArgs.Operation.Close, null));

				Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
				openFileDialog.InitialDirectory = PathManager.Instance.EvFileOpenFolder;
				openFileDialog.FilterIndex = 1;
				openFileDialog.Filter = ResourceServiceLib.Properties.Resources.EvOpenFileDlgFilter;

				bool? flag = openFileDialog.ShowDialog();
				if (flag.GetValueOrDefault() == true && flag!=null)
				{
					PathManager.Instance.EvFileOpenFolder = System.IO.Path.GetDirectoryName(openFileDialog.FileName);
					// The command parameter is the slot ID, so the chosen file goes into that
					// slot.
					this.RegistWavFile(e?.Parameter?.ToString(), openFileDialog.FileName);
				}
			}

			public void AddEvFileCmdCanExecuted(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
			{
				e.CanExecute = this.IsEmgDataEditable(e?.Parameter);
			}

			public bool IsEmgDataEditable(object parameter)
			{
				// An installer may edit any slot, even an empty one or one in use by an emergency
				// source.
				if (Helper.UserLogonManager.Ins.IsInstaller)
				{
					return true;
				}
				if (this.EmgSourceMap_ == null)
				{
					// The set collects the "No" values of file-type Syllable children under EV
					// sources of the five emergency-related types. For example, an Alert source
					// with a Syllable of the file kind and No="4" makes slot "4" read-only for
					// other users.
					this.EmgSourceMap_ = new System.Collections.Generic.HashSet<string>((
						from no in (
							from x in XDocMan.Instance.XEVSource()
							let type = x.Attribute("Type")?.Value
							where type == AppConst.EvSourceType_Emergency || type == AppConst.EvSourceType_Alert || type == AppConst.EvSourceType_Evacuate || type == AppConst.EvSourceType_Restoration || type == AppConst.EvSourceType_EmgWarning
							select x).SelectMany((XElement x) =>
							from y in x.Elements("Syllable")
							where y.Attribute("Type")?.Value == AppConst.BindEvKind_File
							select y.Attribute("No")?.Value)
						where no != null
						select no));
				}
				string id = parameter?.ToString();
				// For other users, a slot is editable only if its SyllableData exists and no
				// emergency source uses it, so empty slots are not editable for them.
				return id != null && XDocMan.Instance.XSyllableData().Any((XElement x) => x.Attribute("ID")?.Value == id) && !this.EmgSourceMap_.Contains(id);
			}

			public void DeleteEvFileCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
			{
				try
				{
					this.mediaOp_(this, new MediaOpArgs(MediaOpArgs.Operation.Close, null));
					string id = e?.Parameter?.ToString();
					bool flag = false;
					// This is true only when every SyllableData has this ID, which means the last
					// registered file is being deleted.
					if (!XDocMan.Instance.XSyllableData().Any((XElement x) => x.Attribute("ID")?.Value != id))
					{
						if (XDocMan.Instance.XEVSource().Any((XElement x) => (x.Attribute("Type")?.Value ?? AppConst.EvSourceType_Unused) != AppConst.EvSourceType_Unused))
						{
							// If any EV source is in use, the user is told that all EV sources
							// will become invalid. Cancelling stops the delete, and OK sets flag
							// so the general confirmation below is skipped.
							MessageBoxResult messageBoxResult = System.Windows.MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_AllEvSourceInvalid, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
							if (messageBoxResult != MessageBoxResult.OK)
							{
								return;
							}
							flag = true;
						}
					}
					if (!flag && System.Windows.MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgSettingChangeOk, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
					{
						return;
					}
					// The rest of the update runs only when a SyllableData element was actually
					// removed.
					if (XDocMan.Instance.RemoveElements(string.Format("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID='{0}']", id)))
					{
						XDocMan.Instance.ResetEvSyllableDataTag(id);
						XDocMan.Instance.RaisePropertyChanged("IsEvSourceSettingEnable");
						base.RaisePropertyChanged("EvFiles");
						this.refreshGrid();
						if (flag)
						{
							// After the last file is gone, every EV source still in use is reset
							// to Unused with default attribute values, and its Syllable children
							// are removed.
							foreach (XElement xelement in from x in XDocMan.Instance.XEVSource()
														  where x.Attribute("Type")?.Value != AppConst.EvSourceType_Unused
														  select x)
							{
								xelement.SetAttributeValue("Type", AppConst.EvSourceType_Unused);
								xelement.SetAttributeValue("Repeart", "0");
								xelement.SetAttributeValue("Mixing", AppConst.Mixing_Mixing);
								xelement.SetAttributeValue("FadeoutTime", "0");
								xelement.SetAttributeValue("FadeinTime", "3");
								xelement.SetAttributeValue("ReductionValue", "-40");
								xelement.Elements("Syllable").Remove<XElement>();
								XDocMan.Instance.ResetEvSourceTag(xelement.Attribute("ID")?.Value);
							}
						}
					}
					// The slot's sound path is cleared even when no element was removed. Any
					// exception in this method is ignored without a message.
					this.removeSoundPath(id);
				}
				catch
				{
				}
			}

			public void PlayEvFileCmdExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
			{
				try
				{
					string id = e?.Parameter?.ToString();
					if (XDocMan.Instance.IsExist(string.Format("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID='{0}']", id)))
					{
						// The OpenPlay handler runs inside this call, so errors from opening or
						// playing the file are caught below and shown to the user.
						this.mediaOp_(this, new MediaOpArgs(MediaOpArgs.Operation.OpenPlay, this.getSoundPath(id)));
					}
				}
				catch (System.Exception ex)
				{
					System.Windows.MessageBox.Show(string.Format("{0}\n\n{1}", ResourceServiceLib.Properties.Resources.MsgEvFilePlayError, ex.Message), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
			}

			private string getSoundPath(string id)
			{
				return XDocMan.Instance.Sound.GetSyllablePath(id);
			}

			/// <summary>
			/// Copies the source into the temp system data folder under the slot's file name and
			/// records that copy as the slot's sound. Errors are returned through b and msg instead
			/// of thrown, so the caller can retry.
			/// </summary>
			private void addNewSoundPath(string id, string source, out bool b, out string msg)
			{
				b = true;
				msg = "";

				try
				{
					string text = System.IO.Path.Combine(PathManager.GetMessageDirPath(PathManager.TempSystemDataFolder, true), PathManager.GetSyllableFilename(id));
					System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(text));
					PathManager.FileCopy(source, text, true, true, true);
					XDocMan.Instance.Sound.AddSyllable(id, text);
				}
				catch (System.Exception ex)
				{
					b = false;
					msg = ex.Message;
				}
			}

			private void removeSoundPath(string id)
			{
				// Mapping the ID to null is how a slot's sound path is cleared.
				XDocMan.Instance.Sound.AddSyllable(id, null);
			}

			public bool RegistWavFile(int start, string[] path)
			{
				// Files that would run past the last slot are all rejected. Dropping three files
				// at index SyllableFileMax-2 needs slots up to SyllableFileMax, so nothing is
				// registered.
				if (start + path.Length > AppConst.SyllableFileMax)
				{
					System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(ResourceServiceLib.Properties.Resources.MsgEvFileRegistNoOver, AppConst.SyllableFileMax), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
					return false;
				}
				// A single confirmation covers the whole range if any slot in it already has a
				// sound. The range is shown 1-based, so three files at index 4 appear as "5 ～ 7".
				if (Enumerable.Range(start, path.Length).Select((int x) => x.ToString()).Any((string x) => !string.IsNullOrEmpty(this.getSoundPath(x))))
				{
					string text = string.Format("{0}", start + 1);
					if (path.Length > 1)
					{
						text += string.Format(" ～ {0}", start + path.Length);
					}
					if (System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, string.Format(ResourceServiceLib.Properties.Resources.MsgEvFileRegistOverwrite, text), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
					{
						return false;
					}
				}
				for (uint num = 0U; num < path.Length; num += 1U)
				{
					// Files are registered one at a time, stopping at the first failure; files
					// already placed stay registered.
					if (!this.RegistWavFile((start + num).ToString(), path[(int)num]))
					{
						return false;
					}
				}
				return true;
			}

			public bool RegistWavFile(string id, string path)
			{
				// If the ID or the path is empty, nothing is done and the method returns false.
				if (!string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(path))
				{
					try
					{
						SoundFileMan.WavFileResult wavFileResult = SoundFileMan.CheckWavFile(path);
						if (wavFileResult == SoundFileMan.WavFileResult.Succeeded)
						{
							bool flag = true;
							string text = "";
							this.addNewSoundPath(id, path, out flag, out text);
							// A failed copy is retried every 500 ms until it succeeds. Once 5
							// seconds have passed, the last error is shown and the method returns
							// false. The sleeps run on the calling thread.
							if (!flag)
							{
								System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
								stopwatch.Restart();
								while (!flag)
								{
									if (stopwatch.ElapsedMilliseconds >= 5000L)
									{
										stopwatch.Stop();
										System.Windows.MessageBox.Show(string.Format("{0}\n\n{1}", ResourceServiceLib.Properties.Resources.MsgEvFileRegistError, text), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
										return false;
									}
									System.Threading.Thread.Sleep(500);
									this.addNewSoundPath(id, path, out flag, out text);
								}
								stopwatch.Stop();
							}
							bool flag2 = false;
							// The slot's Name is set to the file name without its extension. When
							// flag2 is set, the whole list is refreshed; otherwise only the
							// matching row's Name binding is notified.
							XDocMan.Instance.InitEVSetting_SyllableData(id, out flag2)?.SetAttributeValue("Name", System.IO.Path.GetFileNameWithoutExtension(path));
							if (flag2)
							{
								XDocMan.Instance.RaisePropertyChanged("IsEvSourceSettingEnable");
								base.RaisePropertyChanged("EvFiles");
								this.refreshGrid();
							}
							else
							{
								this.EvFiles.FirstOrDefault((EvFileRegist.DataSource.EvFileData x) => x.No == id)?.RaisePropertyChanged("Name");
							}
							// The document is marked modified only after a successful
							// registration.
							XDocMan.Instance.IsModified = true;
							return true;
						}
						else if (wavFileResult == SoundFileMan.WavFileResult.WastedChunkExist)
						{
							System.Windows.MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_Fail_SoundFile_WastedChunk, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
						}
						else
						{
							System.Windows.MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_Fail_SoundFile, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
						}
					}
					catch (System.Exception ex)
					{
						System.Windows.MessageBox.Show(string.Format("{0}\n\n{1}", ResourceServiceLib.Properties.Resources.MsgEvFileRegistError, ex.Message), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
					}
				}
				return false;
			}

			public class EvFileData : System.ComponentModel.INotifyPropertyChanged
			{
				/// <summary>
				/// The slot ID is the 0-based index as a string, and it is used in every XPath
				/// below.
				/// </summary>
				private string no_;

				/// <summary>
				/// One volume list is built once and shared by all rows.
				/// </summary>
				private static System.Collections.ObjectModel.ObservableCollection<System.Tuple<string, string>> volumeList_;

				public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

				public string No
				{
					get
					{
						return this.no_;
					}
				}

				/// <summary>
				/// The 1-based number shown to the user, so slot "0" is displayed as 1.
				/// </summary>
				public string DisplayNo { get; set; }

				public string Name
				{
					get
					{
						// The value is read from the XML on every get. A slot with no element
						// returns "".
						return XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID='{0}']", this.no_), "Name", "");
					}
					set
					{
						XDocMan.Instance.SetAttr(string.Format("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID='{0}']", this.no_), "Name", value, false);
						this.RaisePropertyChanged("Name");
					}
				}

				public string Volume
				{
					get
					{
						return XDocMan.Instance.GetAttr(string.Format("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID='{0}']", this.no_), "Volume", "");
					}
					set
					{
						// The value is written straight into the SyllableData attribute, and the
						// change is then raised so the cell updates.
						XDocMan.Instance.SetAttr(string.Format("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID='{0}']", this.no_), "Volume", value, false);
						this.RaisePropertyChanged("Volume");
					}
				}

				public System.Windows.Visibility IsVisible
				{
					get
					{
						if (!XDocMan.Instance.IsExist(string.Format("//VX3000System/SystemPreset/EVSetting/SyllableData[@ID='{0}']", this.no_)))
						{
							// Hidden keeps the row's layout space while its controls are not shown
							// for an empty slot.
							return System.Windows.Visibility.Hidden;
						}
						return System.Windows.Visibility.Visible;
					}
				}

				public System.Collections.Generic.IEnumerable<System.Tuple<string, string>> VolumeList
				{
					get
					{
						return EvFileRegist.DataSource.EvFileData.volumeList_;
					}
				}

				public bool IsEmgEditable { get; set; } = true;

				public EvFileData(int no)
				{
					this.no_ = no.ToString();
					this.DisplayNo = (no + 1).ToString();
				}

				static EvFileData()
				{
					EvFileRegist.DataSource.EvFileData.volumeList_ = new System.Collections.ObjectModel.ObservableCollection<System.Tuple<string, string>>(EvFileRegist.DataSource.EvFileData.createvolumeList());
				}

				private static System.Collections.Generic.IEnumerable<System.Tuple<string, string>> createvolumeList()
				{
					int i = AppConst.EvVolRangeStart;
					int num;
					// The list counts down by 1 from EvVolRangeStart to VolRangeEnd, inclusive. If
					// these were 0 and -2, it would give 0, -1 and -2, then a final minus-infinity
					// entry. Each tuple pairs the display text with the value that is stored.
					for (; i >= AppConst.VolRangeEnd; i = num - 1)
					{
						yield return new System.Tuple<string, string>(string.Format("{0} [{1}]", i, ResourceServiceLib.Properties.Resources.UiCommon_Decibel), i.ToString());
						num = i;
					}
					yield return new System.Tuple<string, string>(string.Format("-{0} [{1}]", ResourceServiceLib.Properties.Resources.UiCommon_Infinity, ResourceServiceLib.Properties.Resources.UiCommon_Decibel), AppConst.VolInfinity.ToString());
					yield break;
				}

				public virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
				{
					System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
					if (propertyChanged != null)
					{
						propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
					}
				}
			}
		}
	}

	public class NonDragTextBox : System.Windows.Controls.TextBox
	{
		public NonDragTextBox()
		{
			// A copy that starts as a drag is cancelled, so text cannot be dragged out of this
			// box.
			System.Windows.DataObject.AddCopyingHandler(this, delegate (object sender, System.Windows.DataObjectCopyingEventArgs e)
			{
				if (e.IsDragDrop)
				{
					e.CancelCommand();
				}
			});
		}

		protected override void OnDragOver(System.Windows.DragEventArgs e)
		{
			// The base TextBox drag-over handling is not called, and the event is left unhandled
			// so it keeps bubbling to ancestor handlers such as a grid's DragOver handler.
			e.Handled = false;
		}
	}

	public class MediaPlayerManager : System.Windows.Threading.DispatcherObject
	{
		public event System.Action<bool> mediaPlayerStop_;

		public void MediaPlayerStop(bool wait = false)
		{
			if (this.mediaPlayerStop_ != null)
			{
				// Subscribers always run on this object's dispatcher thread. From another thread,
				// Invoke blocks until they finish. With no subscribers, nothing happens.
				if (base.CheckAccess())
				{
					this.mediaPlayerStop_(wait);
					return;
				}
				base.Dispatcher.Invoke(delegate ()
				{
					this.mediaPlayerStop_(wait);
				});
			}
		}
	}

	public class MediaOpArgs : System.EventArgs
	{
		public enum Operation
		{
			OpenPlay,
			Play,
			Stop,
			Close
		}

		public delegate void MediaHandler(object sender, MediaOpArgs e);

		public MelraRel.MediaOpArgs.Operation Op
		{
			get;
			set;
		}

		public string Mediapath
		{
			get;
			set;
		}

		public MediaOpArgs()
		{
		}

		public MediaOpArgs(MelraRel.MediaOpArgs.Operation op, object path = null)
		{
			this.Op = op;
			// Only OpenPlay carries a path; for the other operations Mediapath stays null. The
			// path object is converted with ToString.
			if (this.Op == MelraRel.MediaOpArgs.Operation.OpenPlay)
			{
				this.Mediapath = ((path != null) ? path.ToString() : null);
			}
		}
	}
}
