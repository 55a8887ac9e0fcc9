/*
 * Exports the remote-unit layout of the loaded configuration as label sheets in an Excel workbook.
 * Save checks that the document has RMUnit entries worth labelling, asks for a destination and
 * hands it to doMainAsync. doMainAsync runs writeRmLabel under a modal progress dialog and turns
 * its result into a message. writeRmLabel copies a template to a temp file and drives Excel by
 * late-bound COM. It clones a base sheet per RMUnit, fills key names into cells, deletes the base
 * sheets, saves the file and copies it to the chosen path.
 */
using DataClass;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using System.Xml.XPath;
using static MelraRel.MediaPlayer;

namespace MelraRel.Utility
{
	internal class RMLabel
	{
		/// <summary>
		/// Outcomes of writeRmLabel. doMainAsync shows a message for each one, and eFailed falls to
		/// its generic failure message.
		/// </summary>
		public enum eRMLabelResult
		{
			eSucceeded,
			eFailed,
			eTemplateNotFound,
			eFileWriteError,
			eExcelNotFound
		}

		/// <summary>
		/// Returns true only when the workbook was written. A cancelled dialog, a refusal or any
		/// caught exception returns false.
		/// </summary>
		public static bool Save()
		{
			try
			{
				if (XDocMan.Instance.IsRemoConExist)
				{
					Man.MediaPlayerStop(false);
					// All is true on an empty sequence, so a configuration with no RMUnit elements
					// at all is refused the same way as one with only RmModel_500 units.
					if (XDocMan.Instance.XVX3000Unit().All((XElement x) => x.Elements("RMUnit").All((XElement y) => y.Attribute("Model")?.Value == AppConst.RmModel_500)))
					{
						MessageBox.Show(ResourceServiceLib.Properties.Resources.Message_RMLabel_NotPossibleRM500Only, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
						return false;
					}
					string rmLabelPath = PathManager.Instance.RmLabelPath;
					SaveFileDialog saveFileDialog = new SaveFileDialog();
					// Path.GetDirectoryName can throw on a malformed stored path, so the stored
					// path is kept only when it can be split.
					try
					{
						saveFileDialog.InitialDirectory = Path.GetDirectoryName(rmLabelPath);
						saveFileDialog.FileName = Path.GetFileName(rmLabelPath);
					}
					catch
					{
						saveFileDialog.InitialDirectory = null;
					}
					// Directory.Exists returns false for null, so a failed split also falls back
					// to the default folder and default file name.
					if (!Directory.Exists(saveFileDialog.InitialDirectory))
					{
						saveFileDialog.InitialDirectory = Path.GetDirectoryName(PathManager.Instance.RmLabelDefaultPath);
						if (!Directory.Exists(saveFileDialog.InitialDirectory))
						{
							saveFileDialog.InitialDirectory = null;
						}
						saveFileDialog.FileName = PathManager.Instance.RmLabelDefFileName;
					}
					saveFileDialog.DefaultExt = PathManager.Vx3000RmLabelDefExtension;
					saveFileDialog.FilterIndex = 1;
					saveFileDialog.Filter = ResourceServiceLib.Properties.Resources.UiLog_XlsOutputFile;
					// ShowDialog returns a nullable bool, and null or false (cancel) skips the
					// export.
					if (saveFileDialog.ShowDialog().GetValueOrDefault())
					{
						// The chosen path is remembered before exporting, so it is kept even when
						// the export then fails.
						PathManager.Instance.RmLabelPath = saveFileDialog.FileName;
						return doMainAsync(saveFileDialog.FileName);
					}
				}
			}
			catch (Exception ex)
			{
				MessageBox.Show($"{ResourceServiceLib.Properties.Resources.UiLog_Message_Fail_WriteLabelile}\n\n{ex.Message}", ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			return false;
		}

		/// <summary>
		/// Blocks while the progress dialog runs writeRmLabel. An exception from the worker is
		/// rethrown here and reaches the catch in Save.
		/// </summary>
		private static bool doMainAsync(string path)
		{
			Progress<eRMLabelResult> progress = new Progress<eRMLabelResult>(ProgressWaitDialog.MessageType.RMLabelWriting, () => writeRmLabel(path));
			progress.Owner = Window.GetWindow(ApplicationContext.Instance.MainWindow);
			progress.ShowDialog();
			if (progress.Error != null)
			{
				throw progress.Error;
			}
			switch (progress.Result)
			{
			case eRMLabelResult.eSucceeded:
				MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgRMLabelCompleted, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				return true;
			case eRMLabelResult.eTemplateNotFound:
				MessageBox.Show(string.Format(ResourceServiceLib.Properties.Resources.MsgRMLabelError_TemplateNotFound, PathManager.Instance.RmLabelTemplateFilePath), ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			case eRMLabelResult.eFileWriteError:
				MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgRMLabelError_FileWriteError, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			case eRMLabelResult.eExcelNotFound:
				MessageBox.Show(ResourceServiceLib.Properties.Resources.MsgRMLabelError_ExcelNotFound, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			default:
				MessageBox.Show(ResourceServiceLib.Properties.Resources.UiLog_Message_Fail_WriteLabelile, ApplicationContext.Instance.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Hand);
				return false;
			}
		}

		private static eRMLabelResult writeRmLabel(string path)
		{
			string fileName;
			// A missing template returns early, before Excel is started.
			try
			{
				if (!File.Exists(PathManager.Instance.RmLabelTemplateFilePath))
				{
					return eRMLabelResult.eTemplateNotFound;
				}
				// Excel works on a temp copy, so the template itself is never modified.
				fileName = Path.GetTempFileName();
				File.Copy(PathManager.Instance.RmLabelTemplateFilePath, fileName, overwrite: true);
			}
			catch
			{
				return eRMLabelResult.eFileWriteError;
			}
			dynamic obj;
			// A failure to create the COM object under the "Excel.Application" ProgID is reported
			// as eExcelNotFound.
			try
			{
				obj = Activator.CreateInstance(Type.GetTypeFromProgID("Excel.Application"));
			}
			catch
			{
				return eRMLabelResult.eExcelNotFound;
			}
			eRMLabelResult result = eRMLabelResult.eFailed;
			try
			{
				// Columns of the key grid. Each column holds ten keys, and array has eight
				// entries, so key offsets above 79 are dropped.
				string[] array = new string[8] { "C", "G", "K", "O", "S", "W", "AA", "AE" };
				obj.Visible = false;
				obj.DisplayAlerts = false;
				string text = "Times New Roman";
				double num = 8.0;
				bool flag = false;
				bool value = false;
				bool value2 = false;
				// The resource is read as "name;size;styles". A missing or empty field keeps the
				// defaults set above.
				string[] array2 = ResourceServiceLib.Properties.Resources.MsgRMLabelFontInfo.Split(';');
				if (array2.Length >= 1 && !string.IsNullOrEmpty(array2[0]))
				{
					text = array2[0];
				}
				if (array2.Length >= 2 && !string.IsNullOrEmpty(array2[1]))
				{
					double.TryParse(array2[1], out num);
				}
				if (array2.Length >= 3 && !string.IsNullOrEmpty(array2[2]))
				{
					// Style words are separated by spaces and matched without case. "Regular"
					// clears only bold, and words that are not recognised are ignored.
					string[] array3 = array2[2].Split(' ');
					foreach (string text2 in array3)
					{
						if (string.Compare(text2, "Regular", ignoreCase: true) == 0)
						{
							flag = false;
						}
						else if (string.Compare(text2, "Bold", ignoreCase: true) == 0)
						{
							flag = true;
						}
						else if (string.Compare(text2, "Italic", ignoreCase: true) == 0)
						{
							value = true;
						}
						else if (string.Compare(text2, "Underline", ignoreCase: true) == 0)
						{
							value2 = true;
						}
					}
				}
				dynamic obj2 = null;
				// Excel version 11 and later use Open, and older versions use _Open with a shorter
				// argument list.
				if (Convert.ToDouble(obj.Version) >= 11.0)
				{
					obj2 = obj.Workbooks.Open(fileName, 2, false, 1, "", "", true, 3, "", false, false, 1, false, true, 1);
				}
				else
				{
					obj2 = obj.Workbooks._Open(fileName, 2, false, 1, "", "", true, 3, "", false, false, 1, false);
				}
				// XPath relational operators compare numerically, so only units with ID from 0 up
				// to VXUnitMax-1 are taken. They are then ordered by StringToInt of their ID.
				foreach (XElement item in XDocMan.Instance.Xdoc.XPathSelectElements($"//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID>='0' and @ID<'{AppConst.VXUnitMax}']").OrderBy((XElement e) => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
				{
					string w = item.Attribute("ID")?.Value;
					foreach (XElement item2 in item.XPathSelectElements("./RMUnit").OrderBy((XElement e) => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
					{
						// The named style's font is reset for every RMUnit from the font settings
						// parsed above.
						dynamic font = obj2.Styles["VX3000FStyle"].Font;
						font.Name = text;
						font.Size = num;
						font.Bold = flag;
						font.Italic = value;
						font.Underline = value2;
						string text3 = item2.Attribute("Model")?.Value;
						dynamic obj3;
						if (text3 == AppConst.RmModel_200SF)
						{
							obj3 = obj2.Worksheets.Item["base(200SF)"];
						}
						else if (text3 == AppConst.RmModel_300X)
						{
							obj3 = obj2.Worksheets.Item["base(300X)"];
						}
						else
						{
							// RmModel_500 units get no sheet. Any other unknown model aborts the
							// export with eFailed, and the finally block still closes Excel and
							// deletes the temp file.
							if (text3 == AppConst.RmModel_500)
							{
								continue;
							}
							return eRMLabelResult.eFailed;
						}
						obj3.Select(true);
						// The copy is inserted before base(200SF). Reading it back at Count-2
						// works only if the template ends with base(200SF) then base(300X). For
						// example, with those two at positions 4 and 5, the copy lands at 4 and
						// Count-2 is 6-2=4.
						obj3.Copy(obj2.Worksheets.Item["base(200SF)"], Type.Missing);
						obj3 = obj2.Worksheets.Item[obj2.Worksheets.Count - 2];
						obj3.Select(true);
						// Sheet names combine unit and RMUnit IDs, for example unit 2 and RMUnit 5
						// give "VX2-RM5".
						obj3.Name = "VX" + w + "-RM" + item2.Attribute("ID")?.Value;
						string text4 = item2.Attribute("Name")?.Value ?? string.Empty;
						obj3.Range["C2", "C2"].Value2 = text4;
						// First row of the key grid. Consecutive keys in a column are two rows
						// apart.
						int num2 = 33;
						if (text3 == AppConst.RmModel_200SF)
						{
							obj3.Range["C12", "C12"].Value2 = item2.XPathSelectElement("./Key[@ID='" + AppConst.EventRmKey_Sys1 + "']")?.Attribute("Name")?.Value ?? string.Empty;
							obj3.Range["C16", "C16"].Value2 = item2.XPathSelectElement("./Key[@ID='" + AppConst.EventRmKey_Sys2 + "']")?.Attribute("Name")?.Value ?? string.Empty;
							obj3.Range["C20", "C20"].Value2 = item2.XPathSelectElement("./Key[@ID='" + AppConst.EventRmKey_Sys3 + "']")?.Attribute("Name")?.Value ?? string.Empty;
							obj3.Range["C24", "C24"].Value2 = item2.XPathSelectElement("./Key[@ID='" + AppConst.EventRmKey_Talk + "']")?.Attribute("Name")?.Value ?? string.Empty;
							obj3.Range["C29", "C29"].Value2 = text4;
							foreach (XElement item3 in item2.XPathSelectElements($"./Key[@ID>='{AppConst.EventKey_RangeStart}']").OrderBy((XElement e) => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
							{
								if (int.TryParse(item3.Attribute("ID")?.Value, out var result2))
								{
									// The key offset from EventKey_RangeStart selects the column
									// by tens and the row by units. For example, offset 23 gives
									// column index 2 ("K") and row 33+3*2=39, so the cell is
									// "K39".
									int num3 = (result2 - AppConst.EventKey_RangeStart) / 10;
									if (num3 < array.Length)
									{
										string text5 = $"{array[num3]}{num2 + (result2 - AppConst.EventKey_RangeStart) % 10 * 2}";
										obj3.Range[text5, text5].Value2 = item3.Attribute("Name")?.Value ?? string.Empty;
									}
								}
							}
							continue;
						}
						if (text3 == AppConst.RmModel_300X)
						{
							obj3.Range["C10", "C10"].Value2 = item2.XPathSelectElement("./Key[@ID='" + AppConst.EventRmKey_Emg + "']")?.Attribute("Name")?.Value ?? string.Empty;
							obj3.Range["C16", "C16"].Value2 = item2.XPathSelectElement("./Key[@ID='" + AppConst.EventRmKey_Sys1 + "']")?.Attribute("Name")?.Value ?? string.Empty;
							obj3.Range["C18", "C18"].Value2 = item2.XPathSelectElement("./Key[@ID='" + AppConst.EventRmKey_Sys2 + "']")?.Attribute("Name")?.Value ?? string.Empty;
							obj3.Range["C20", "C20"].Value2 = item2.XPathSelectElement("./Key[@ID='" + AppConst.EventRmKey_Sys3 + "']")?.Attribute("Name")?.Value ?? string.Empty;
							// Keys below num4 are the 300X function keys, and keys from num4
							// upward fill the grid.
							int num4 = AppConst.EventKey_RangeStart + AppConst.RmFunctionKey300X;
							foreach (XElement item4 in item2.XPathSelectElements($"./Key[@ID>='{AppConst.EventKey_RangeStart}' and @ID<'{num4}']").OrderBy((XElement e) => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
							{
								if (int.TryParse(item4.Attribute("ID")?.Value, out var result3))
								{
									// Function keys go down column G from row 6 in steps of two,
									// so offset 3 goes to "G12".
									string text6 = $"G{6 + (result3 - AppConst.EventKey_RangeStart) % 10 * 2}";
									obj3.Range[text6, text6].Value2 = item4.Attribute("Name")?.Value ?? string.Empty;
								}
							}
							obj3.Range["C29", "C29"].Value2 = text4;
							foreach (XElement item5 in item2.XPathSelectElements($"./Key[@ID>='{num4}']").OrderBy((XElement e) => XDocMan.StringToInt(e.Attribute("ID")?.Value, int.MaxValue)))
							{
								if (int.TryParse(item5.Attribute("ID")?.Value, out var result4))
								{
									// The column is counted from num4, while the row is taken from
									// the offset to EventKey_RangeStart.
									int num5 = (result4 - num4) / 10;
									if (num5 < array.Length)
									{
										string text7 = $"{array[num5]}{num2 + (result4 - AppConst.EventKey_RangeStart) % 10 * 2}";
										obj3.Range[text7, text7].Value2 = item5.Attribute("Name")?.Value ?? string.Empty;
									}
								}
							}
						}
					}
				}
				// The base sheets are removed after cloning, so only the generated sheets remain.
				// Sheet 1 is then selected before saving.
				string[] array4 = new string[2] { "base(200SF)", "base(300X)" };
				foreach (string arg in array4)
				{
					dynamic obj4 = obj2.Worksheets.Item[arg];
					obj4.Select(true);
					obj4.Delete();
				}
				obj2.Worksheets.Item[1].Select(true);
				obj2.Save();
				obj.Workbooks.Close();
				obj.Quit();
				// Clearing obj stops the finally block from closing and quitting Excel a second
				// time.
				obj = null;
				try
				{
					// The finished workbook is copied from the temp file to the user's path. A
					// failure here returns eFileWriteError, and the temp file is still deleted.
					File.Copy(fileName, path, overwrite: true);
				}
				catch
				{
					return eRMLabelResult.eFileWriteError;
				}
				Thread.Sleep(500);
				result = eRMLabelResult.eSucceeded;
				return result;
			}
			finally
			{
				// This runs on every exit after Excel starts: success, an early return or an
				// exception. It quits Excel if it is still referenced and always removes the temp
				// file.
				if (obj != null)
				{
					obj.Workbooks.Close();
					obj.Quit();
				}
				PathManager.FileDelete(fileName, true);
			}
		}
	}
}
