/*
 * Holds the program's file names, extensions and folder locations, and copies or deletes a system
 * file together with its sidecar files. Names are joined from dotless extensions, and folder
 * properties are combined on each read from the common application data folder, the temp folder,
 * Documents or the program's own folder. The copy helpers chain downward: SettingDataCopy copies
 * the main file, then each sidecar found beside it, then the message folder through SoundDataCopy.
 * Every single copy goes through FileCopy, which creates the destination folder and can clear
 * read-only flags. The one instance carries the current file paths, while the name, folder and
 * file helpers are static.
 */
using System;
using System.IO;

namespace MelraRel
{
    /// <summary>
    /// ファイル名・フォルダの管理と、設定ファイル(システムファイルとその付属ファイル)のコピー/削除。
    /// 拡張子はドット無し("vx3")。システムファイル x.vx3 の付属ファイルは同じフォルダの x.sum, x.xml, x.vxt, x.sumt と
    /// messageフォルダ(音声ファイルとmessage.sum)。
    /// </summary>
    public class PathManager
    {
        #region ファイル名・拡張子
        private const string DefBaseName = "Vx3000";

        public static readonly string Vx3000DefExtension = "vx3";
        public static readonly string Vx3000VxpDefExtension = "vxp";
        public static readonly string Vx3000VxtDefExtension = "vxt";
        public static readonly string Vx3000XmlDefExtension = "xml";
        public static readonly string Vx3000RmLabelDefExtension = "xls";
        public static readonly string SumDefExtension = "sum";
        public static readonly string SumpDefExtension = DataClass.VXP.SumExt;
        public static readonly string SumtDefExtension = DataClass.VXT.SumExt;
        public static readonly string CsvExtension = "csv";
        public static readonly string V3lExtension = "v3l";

        /// <summary>
        /// Static initializers run in text order, so the extension fields above must stay declared
        /// before these names. If they were moved below, the null extension would concatenate as
        /// empty and Vx3000DefName would become "Vx3000." instead of "Vx3000.vx3".
        /// </summary>
        public static readonly string Vx3000DefName = DefBaseName + "." + Vx3000DefExtension;
        public static readonly string Vx3000VxpDefName = DefBaseName + "." + Vx3000VxpDefExtension;
        public static readonly string Vx3000VxtDefName = DefBaseName + "." + Vx3000VxtDefExtension;
        public static readonly string SumDefName = DefBaseName + "." + SumDefExtension;
        public static readonly string SumpDefName = DefBaseName + "." + SumpDefExtension;
        public static readonly string SumtDefName = DefBaseName + "." + SumtDefExtension;

        public static readonly string MessageSumFileName = "message.sum";
        #endregion

        #region フォルダ
        /// <summary>
        /// 共通のデータフォルダ(ユーザ・言語ファイルと同じ場所)
        /// </summary>
        private static readonly string DataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "MELDARIA", "VX-3000");
        /// <summary>
        /// プログラムと共に置かれるファイルのフォルダ
        /// </summary>
        private static readonly string ProgramFolder = AppDomain.CurrentDomain.BaseDirectory;

        public static string SettingXmlFilePath => Path.Combine(DataFolder, "PcDataSetting.xml");
        public static string LogFolderPath => Path.Combine(DataFolder, "Log");

        /// <summary>
        /// Every temp path below is rooted here and built anew on each read, so reading these
        /// properties creates nothing on disk.
        /// </summary>
        public static string TempFolder => Path.Combine(Path.GetTempPath(), "VX-3000");
        public static string TempSystemDataFolder => Path.Combine(TempFolder, "SystemData");
        public static string TempBackupSystemDataFolder => Path.Combine(TempFolder, "BackupSystemData");
        public static string TempBackupDataFolder => Path.Combine(TempFolder, "BackupData");
        public static string TempVxpPath => Path.Combine(TempFolder, Vx3000VxpDefName);
        /// <summary>
        /// ChangeExtension swaps only the last extension, so Vx3000.vxp in the temp folder becomes
        /// Vx3000 with the VXP sum extension, in the same folder.
        /// </summary>
        public static string TempVxpsumPath => Path.ChangeExtension(TempVxpPath, SumpDefExtension);
        /// <summary>
        /// isDirectory is true because TempSystemDataFolder is already a folder, so the result is
        /// TempSystemDataFolder\message.
        /// </summary>
        public static string TempMessageFolderPath => GetMessageDirPath(TempSystemDataFolder, true);
        public static string TempWorkFolder => Path.Combine(TempFolder, "Work");
        public static string TempMailFolder => Path.Combine(TempFolder, "Mail");
        public static string TempDataMentenaceSettingFile => Path.Combine(TempFolder, "Maintenance", Vx3000DefName);
        #endregion

        #region インスタンス
        private static PathManager instance_ = null;
        /// <summary>
        /// Created on first read and reused afterwards; the protected constructor leaves subclasses
        /// as the only other way to make an instance.
        /// </summary>
        public static PathManager Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new PathManager();
                }
                return instance_;
            }
        }

        protected PathManager()
        {
        }

        /// <summary>
        /// 現在のシステムファイル(未指定は空)
        /// </summary>
        public string Vx3FilePath { get; set; } = string.Empty;
        /// <summary>
        /// Built from the Documents folder on each read, so it stays Documents\Vx3000.vx3 whatever
        /// Vx3FilePath holds.
        /// </summary>
        public string Vx3DefaultFilePath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), Vx3000DefName);

        /// <summary>
        /// RMラベルの保存先(PcDataSettingに保存)
        /// </summary>
        public string RmLabelPath
        {
            get { return PcDataSetting.Instance.RMLabelPath; }
            set { PcDataSetting.Instance.RMLabelPath = value; }
        }
        public string RmLabelDefFileName => "RMLabel." + Vx3000RmLabelDefExtension;
        public string RmLabelDefaultPath => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), RmLabelDefFileName);
        public string RmLabelTemplateFilePath => Path.Combine(ProgramFolder, "Template", RmLabelDefFileName);

        public string HistoryFilePath { get; set; }
        /// <summary>
        /// A bare file name such as OperationLog.v3l with no folder part.
        /// </summary>
        public string HistoryOperationBinFilePath => "OperationLog." + V3lExtension;
        public string HistoryFailureBinFilePath => "FailureLog." + V3lExtension;

        public string EvFileOpenFolder { get; set; } = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        public string MsgSilenceFilePath => Path.Combine(ProgramFolder, "Message", "MsgSilence.wav");
        public string MsgSilence100msFilePath => Path.Combine(ProgramFolder, "Message", "MsgSilence100ms.wav");
        public string MsgSilence1secFilePath => Path.Combine(ProgramFolder, "Message", "MsgSilence1sec.wav");

        /// <summary>
        /// 簡易モードの既定音声(messageフォルダ)を置くフォルダ
        /// </summary>
        public string SimpleModeResourceDirPath => Path.Combine(ProgramFolder, "SimpleMode");

        /// <summary>
        /// 履歴の保存先として、選ばれたフォルダの下に日時名のフォルダを作る。失敗時はnull。
        /// </summary>
        public string createLogFolder(string folderPath)
        {
            try
            {
                // The stamp has second resolution, so two calls within the same second get the
                // same folder; CreateDirectory does not fail on an existing folder, so both calls
                // return that path. Any exception, including one from a null folderPath, becomes
                // null.
                var path = Path.Combine(folderPath, DateTime.Now.ToString("yyyyMMddHHmmss"));
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception)
            {
                return null;
            }
        }
        #endregion

        #region パス
        /// <summary>
        /// 音声ファイルのフォルダ。isDirectoryがfalseならpathはシステムファイル、trueならフォルダ。
        /// </summary>
        public static string GetMessageDirPath(string path, bool isDirectory = false)
        {
            // With isDirectory false the file's own folder is used, so C:\data\a.vx3 gives
            // C:\data\message.
            return Path.Combine(isDirectory ? path : Path.GetDirectoryName(path), "message");
        }

        /// <summary>
        /// 音声(syllable)番号のファイル名
        /// </summary>
        public static string GetSyllableFilename(int no)
        {
            // D4 pads to at least four digits: 7 gives MSG0007.wav, and 12345 gives MSG12345.wav.
            return string.Format("MSG{0:D4}.wav", no);
        }
        public static string GetSyllableFilename(string id)
        {
            // int.Parse throws FormatException on non-numeric text and OverflowException outside
            // the int range; "0012" parses to 12 and gives MSG0012.wav.
            return GetSyllableFilename(int.Parse(id));
        }
        #endregion

        #region ファイル操作
        /// <summary>
        /// ファイルをコピーする(コピー先のフォルダは作成)。
        /// force: 読み取り専用のコピー先も上書きし、コピーしたファイルの読み取り専用を外す。
        /// throwError: falseなら失敗してもfalseを返すだけ。
        /// </summary>
        public static bool FileCopy(string src, string dst, bool overwrite, bool force, bool throwError)
        {
            try
            {
                // GetFullPath comes first so that a bare file name resolves against the current
                // directory; without it GetDirectoryName would return an empty string and
                // CreateDirectory would throw.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(dst)));
                if (force)
                {
                    // File.Copy refuses to overwrite a read-only destination, so the flag is
                    // cleared before copying.
                    clearReadOnly(dst);
                }
                File.Copy(src, dst, overwrite);
                if (force)
                {
                    // The copy takes on the source's attributes, so a read-only source yields a
                    // read-only copy unless the flag is cleared again here.
                    clearReadOnly(dst);
                }
                return true;
            }
            catch (Exception)
            {
                // throw; rethrows the same exception with its stack. With throwError false, every
                // failure, including the folder creation, becomes false.
                if (throwError)
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// ファイルを削除する(無ければ何もしない)。force: 読み取り専用でも削除する。
        /// </summary>
        public static void FileDelete(string path, bool force)
        {
            if (!File.Exists(path))
            {
                return;
            }
            if (force)
            {
                clearReadOnly(path);
            }
            // Without force, a read-only file makes File.Delete throw, and that exception is not
            // caught here.
            File.Delete(path);
        }

        /// <summary>
        /// フォルダを中身ごと削除する(無ければ何もしない)。force: 読み取り専用のファイルも削除する。
        /// </summary>
        public static void DirectoryDelete(string path, bool force)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            if (force)
            {
                // Read-only files anywhere below make a recursive Directory.Delete fail, so with
                // force the files in every subfolder are cleared first.
                foreach (var file in Directory.GetFiles(path, "*", SearchOption.AllDirectories))
                {
                    clearReadOnly(file);
                }
            }
            Directory.Delete(path, true);
        }

        /// <summary>
        /// フォルダを空の状態で作り、そのパスを返す
        /// </summary>
        public static string CreateTempDirectory(string parent, string name)
        {
            var path = Path.Combine(parent, name);
            // Earlier contents are removed, read-only files included, so the caller gets an empty
            // folder; a failure while deleting propagates.
            DirectoryDelete(path, true);
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// システムファイルを付属ファイル(.sum, .xml, .vxt, .sumt, messageフォルダ)と共に、同じファイル名でdstDirへコピーする。
        /// 無い付属ファイルはコピーしない。
        /// </summary>
        public static void SettingDataCopy(string file, string dstDir, bool force, bool throwError)
        {
            var dst = Path.Combine(dstDir, Path.GetFileName(file));
            // When the main file fails to copy, which can only return here with throwError false,
            // no sidecar or sound file is copied.
            if (!FileCopy(file, dst, true, force, throwError))
            {
                return;
            }
            foreach (var ext in new[] { SumDefExtension, Vx3000XmlDefExtension, Vx3000VxtDefExtension, SumtDefExtension })
            {
                // Sidecars share the main file's base name: a.vx3 looks for a.sum, a.xml, a.vxt
                // and the VXT sum extension beside it, and each one found is copied under the same
                // base name into dstDir.
                var sidecar = Path.ChangeExtension(file, ext);
                if (File.Exists(sidecar))
                {
                    FileCopy(sidecar, Path.ChangeExtension(dst, ext), true, force, throwError);
                }
            }
            // The message folder beside the source goes to a message folder beside the copy; a
            // missing source folder is skipped inside SoundDataCopy.
            SoundDataCopy(GetMessageDirPath(file), GetMessageDirPath(dst), force, throwError);
        }

        /// <summary>
        /// 音声フォルダのファイルをdstDirへコピーする(srcDirが無ければ何もしない)
        /// </summary>
        public static void SoundDataCopy(string srcDir, string dstDir, bool force, bool throwError)
        {
            if (!Directory.Exists(srcDir))
            {
                return;
            }
            // Only files directly in srcDir are copied, not subfolders, and existing files are
            // overwritten; dstDir need not exist because FileCopy creates it.
            foreach (var file in Directory.GetFiles(srcDir))
            {
                FileCopy(file, Path.Combine(dstDir, Path.GetFileName(file)), true, force, throwError);
            }
        }

        private static void clearReadOnly(string path)
        {
            var info = new FileInfo(path);
            // A missing file is ignored, so this can run before a copy target exists.
            if (info.Exists && info.IsReadOnly)
            {
                info.IsReadOnly = false;
            }
        }
        #endregion
    }
}
