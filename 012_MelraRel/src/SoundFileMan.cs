using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ClassLibrary;
using System.IO;
using System.Windows;

namespace MelraRel
{
    /// <summary>
    /// Keeps the sound file, checksum and length of each syllable slot, reads and writes the
    /// message.sum table in the message folder, and checks, parses and joins mono 16-bit 48 kHz WAV
    /// files.
    /// </summary>
    public class SoundFileMan
    {
        /// <summary>
        /// Keyed by syllable id. Save and LoadMessageSum use the decimal slot index ("0", "1", ...)
        /// as the key, so any other key is never written to message.sum.
        /// </summary>
        Dictionary<string, SoundInfo> SyllableList { get; set; }

        public SoundFileMan()
        {
            this.SyllableList = new Dictionary<string, SoundInfo>();
        }

        /// <summary>
        /// message.sumを出力
        /// </summary>
        /// <param name="msgDir"></param>
        /// <param name="forceSave"></param>
        public void Save(string msgDir, bool forceSave)
        {
            // Called first, before any file in msgDir is copied or deleted.
            MediaPlayer.Man.MediaPlayerStop(false);

            // messageフォルダを作成
            Directory.CreateDirectory(msgDir);

            // 音声ファイルの重複を防ぐ
            if(this.SyllableList.Count > 0)
            {
                // Each syllable whose file lies outside msgDir (folders compared
                // case-insensitively) is copied into msgDir under its own file name. A source file
                // that no longer exists is skipped without error.
                foreach (var data in this.SyllableList)
                {
                    var src = Path.GetFullPath(data.Value.Path);
                    var dir = Path.GetDirectoryName(src);
                    if(String.IsNullOrEmpty(dir) || String.Compare(dir, msgDir, true) != 0)
                    {
                        if(String.Compare(dir, msgDir, true) != 0)
                        {
                            if (File.Exists(data.Value.Path))
                            {
                                PathManager.FileCopy(data.Value.Path, System.IO.Path.Combine(msgDir, Path.GetFileName(data.Value.Path)), true, forceSave, true);
                            }
                        }
                        else
                        {
                            var parent = File.GetAttributes(src);
                        }
                    }
                }
            }

            // The file is overwritten as ASCII. Its layout is a header "C,S" (C = ChimeFileMax, S
            // = SyllableFileMax), then C zero lines, S checksum lines, C zero lines and S length
            // lines. With C=2 and S=3 that is 1+2*(2+3) = 11 lines, which is the minimum
            // LoadMessageSum accepts.
            using (var sw = new StreamWriter(Path.Combine(msgDir, PathManager.MessageSumFileName), false, Encoding.ASCII))
            {
                // 音声のサム値を求める
                var nulldata = 0.ToString("x8");
                // Starts every length slot as "00000000"; slots that have a syllable are
                // overwritten in the loop below.
                var nodatas = Enumerable.Repeat(nulldata, AppConst.SyllableFileMax).ToArray();
                sw.WriteLine(String.Format("{0},{1}", AppConst.ChimeFileMax, nodatas.Length));
                // The chime slots carry no data here and are always written as zeros.
                for (int i = 0; i < AppConst.ChimeFileMax; i++)
                {
                    sw.WriteLine(nulldata);
                }
                // 音声のデータを書き込む
                for (int i = 0; i < nodatas.Length; i++)
                {
                    string output;
                    SoundInfo info;
                    // A slot with no entry has its syllable file deleted from msgDir, and both its
                    // checksum and length lines stay "00000000".
                    if (this.SyllableList.TryGetValue(i.ToString(), out info))
                    {
                        output = info.Sum;
                        nodatas[i] = info.Length;
                    }
                    else
                    {
                        PathManager.FileDelete(Path.Combine(msgDir, PathManager.GetSyllableFilename(i)), forceSave);
                        output = nulldata;
                    }
                    sw.WriteLine(output);
                }
                // These are the second block of chime zeros, before the length block, which
                // mirrors the checksum section.
                for (int i = 0; i < AppConst.ChimeFileMax; i++)
                {
                    sw.WriteLine(nulldata);
                }
                foreach (var data in nodatas)
                {
                    sw.WriteLine(data);
                }
            }
        }

        /// <summary>
        /// サム値付きIDでなかったら算出
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="messageDir"></param>
        public void Initialize(IEnumerable<string> ids, string messageDir)
        {
            // Any earlier state is dropped first, so null or empty ids leave the list empty.
            this.Clear();

            ids = ids?.Where(x => x != null);
            if (ids == null || !ids.Any())
            {
                return;
            }

            Dictionary<string, Tuple<string, string>> data;
            // When message.sum can be read, the stored checksum and length are reused. An id
            // absent from the file keeps the "00000000" defaults and its file is not read. Every
            // path is rebuilt inside messageDir from the id.
            if (this.LoadMessageSum(Path.Combine(messageDir, PathManager.MessageSumFileName), out data))
            {
                foreach (var id in ids)
                {
                    var info = new SoundInfo();
                    info.Path = System.IO.Path.Combine(messageDir, PathManager.GetSyllableFilename(id));
                    Tuple<string, string> temp;
                    if (data.TryGetValue(id, out temp))
                    {
                        info.Sum = temp.Item1;
                        info.Length = temp.Item2;
                    }
                    this.SyllableList[id] = info;
                }
            }
            else
            {
                // Without a usable message.sum, the checksum and length are computed from each
                // syllable file and stored as eight hex digits.
                foreach (var id in ids)
                {
                    var info = new SoundInfo();
                    info.Path = System.IO.Path.Combine(messageDir, PathManager.GetSyllableFilename(id));
                    uint len;
                    info.Sum = ApplicationContext.CalcSumCheck(info.Path, out len, true).ToString("x8");
                    info.Length = len.ToString("x8");
                    this.SyllableList[id] = info;
                }
            }
        }

        /// <summary>
        /// Returns false, with an empty dictionary, when the file is missing or empty, when the
        /// header does not hold exactly two numbers, or when there are too few lines for the layout
        /// Save writes. A non-numeric header makes int.Parse throw out of this method.
        /// </summary>
        public bool LoadMessageSum(string path, out Dictionary<string, Tuple<string, string>> data)
        {
            data = new Dictionary<string, Tuple<string, string>>();
            if (!File.Exists(path))
            {
                return false;
            }
            var lines = File.ReadAllLines(path);
            if (lines.Length == 0)
            {
                return false;
            }
            var nums = lines[0].Split(',').Select(x => int.Parse(x)).ToArray();
            if (nums.Length != 2)
            {
                return false;
            }
            // The file needs the header plus two sections of C+S lines each. With C=2 and S=3 that
            // requires at least 11 lines.
            if (lines.Length < 1 + (nums[0] + nums[1]) * 2)
            {
                return false;
            }
            var offset1 = 1 + nums[0];
            var offset2 = offset1 + nums[1] + nums[0];
            for (var i = 0; i < nums[1]; i++)
            {
                var str1 = lines[offset1 + i];
                var str2 = lines[offset2 + i];
                // A slot whose checksum and length are both "00000000" is treated as empty and
                // left out of the result.
                if (!(str1 == "00000000" && str2 == "00000000"))
                {
                    data[i.ToString()] = new Tuple<string, string>(str1, str2);
                }
            }
            return true;
        }

        public void Clear()
        {
            this.SyllableList.Clear();
        }

        /// <summary>
        /// A null id is ignored and an empty path removes the id. Otherwise the entry is replaced,
        /// with the checksum and length computed from the file at once.
        /// </summary>
        public void AddSyllable(string id, string path)
        {
            if (id == null)
            {
                return;
            }
            if (String.IsNullOrEmpty(path))
            {
                this.SyllableList.Remove(id);
                return;
            }
            var info = new SoundInfo();
            info.Path = path;
            uint len;
            info.Sum = ApplicationContext.CalcSumCheck(path, out len, true).ToString("x8");
            info.Length = len.ToString("x8");
            this.SyllableList[id] = info;
        }

        /// <summary>
        /// Returns null for an unknown id. A null id makes the dictionary lookup throw.
        /// </summary>
        public string GetSyllablePath(string id)
        {
            if (!SyllableList.ContainsKey(id))
                return null;

            return SyllableList[id].Path;
        }

        /// <summary>
        /// Returns true when anything was changed. Entries whose id is not in ids are removed.
        /// Entries that still carry a checksum or length while their file is missing are reset to
        /// "00000000" and keep their path.
        /// </summary>
        public bool CorrectInvalidSyllable(IEnumerable<string> ids)
        {
            var idset = new HashSet<string>(ids);
            bool invalid = false;
            // Iterates a snapshot so that entries can be removed from the dictionary during the
            // loop.
            foreach (var item in this.SyllableList.ToArray())
            {
                if(!idset.Contains(item.Key))
                {
                    this.SyllableList.Remove(item.Key);
                    invalid = true;

                }
                else if (item.Value.Invalid)
                {
                    // After this reset Invalid is false, because both values equal nodata, so a
                    // second call leaves the entry alone.
                    item.Value.Sum = item.Value.Length = SoundInfo.nodata;
                    invalid = true;
                }
            }
            return invalid;
        }

        /// <summary>
        /// Holds the checksum and length as eight-digit hex strings. "00000000" in both marks a
        /// slot with no sound.
        /// </summary>
        private class SoundInfo
        {
            public const string nodata = "00000000";
            public string Path = string.Empty;
            public string Sum = nodata;
            public string Length = nodata;
            /// <summary>ファイルが存在しない無効な音声チェック</summary>
            public bool Invalid => (this.Sum != nodata || this.Length != nodata) && !File.Exists(this.Path);
        }

        /// <summary>
        /// Validates the whole file without keeping the fmt or data bytes.
        /// </summary>
        public static WavFileResult CheckWavFile(string filename)
        {
            byte[] fmt, data;
            return ParseWavFile(filename, true, out fmt, out data);
        }

        /// <summary>
        /// Requires a RIFF/WAVE header whose size field plus 8 equals the file length. It then
        /// walks the chunks until both fmt and data are seen. Unknown chunks are skipped. Any
        /// exception, such as reading past the end or a short fmt chunk, yields FormatError.
        /// </summary>
        public static WavFileResult ParseWavFile(string filename, bool checkOnly, out byte[] fmt, out byte[] data)
        {
            fmt = null;
            data = null;
            try
            {
                using (var br = new BinaryReader(File.OpenRead(filename)))
                {
                    byte[] buf;
                    string str;

                    // RIFF
                    buf = br.ReadBytes(4);
                    str = Encoding.Default.GetString(buf, 0, 4);
                    if (String.Compare(str, "RIFF") != 0)
                    {
                        return WavFileResult.FormatError;
                    }
                    // サイズ
                    var size = br.ReadInt32();
                    if (size + 8 != br.BaseStream.Length)
                    {
                        return WavFileResult.FormatError;
                    }
                    // WAVE
                    buf = br.ReadBytes(4);
                    str = Encoding.Default.GetString(buf, 0, 4);
                    if (String.Compare(str, "WAVE") != 0)
                    {
                        return WavFileResult.FormatError;
                    }

                    bool wavfmtOK = false, wavdataOK = false;
                    // The data chunk must end exactly at end of file, so fmt must come before it.
                    // If fmt comes after it, the next identifier read gets no bytes and the result
                    // is FormatError.
                    for (; !wavfmtOK || !wavdataOK;)
                    {
                        // サブチャンク識別子
                        buf = br.ReadBytes(4);
                        if (buf.Length < 4)
                        {
                            return WavFileResult.FormatError;
                        }
                        str = Encoding.Default.GetString(buf, 0, 4);

                        // サブチャンクのサイズ
                        var count = br.ReadInt32();

                        // フォーマット
                        if (str.CompareTo("fmt ") == 0)
                        {
                            // fmtチャンクを読み込む
                            buf = br.ReadBytes(count);
                            if (buf.Length < count)
                            {
                                return WavFileResult.FormatError;
                            }
                            // 有効かどうかをチェック
                            if (!CheckWavFormat(buf))
                            {
                                return WavFileResult.FormatError;
                            }
                            // チェックのみならスキップ
                            fmt = checkOnly ? null : buf;
                            wavfmtOK = true;
                        }
                        // ブロック
                        else if (str.CompareTo("data") == 0)
                        {
                            // size2 is how far the data chunk extends past the end of the file. A
                            // negative value means trailing bytes follow it (WastedChunkExist). A
                            // positive value means the chunk is truncated.
                            var size2 = br.BaseStream.Position + count - br.BaseStream.Length;
                            if (size2 != 0)
                            {
                                if (size2 < 0)
                                {
                                    return WavFileResult.WastedChunkExist;
                                }
                                else
                                {
                                    return WavFileResult.FormatError;
                                }
                            }
                            // When only checking, the samples are skipped instead of loaded.
                            if (checkOnly)
                            {
                                br.BaseStream.Seek(count, SeekOrigin.Current);
                            }
                            else
                            {
                                data = br.ReadBytes(count);
                            }
                            wavdataOK = true;
                        }
                        // スキップ
                        else
                        {
                            br.BaseStream.Seek(count, SeekOrigin.Current);
                        }
                    }
                }
            }
            catch
            {
                return WavFileResult.FormatError;
            }
            return WavFileResult.Succeeded;
        }

        /// <summary>
        /// Accepts only format ID 1 (PCM), one channel, 48000 samples per second, 96000 bytes per
        /// second (48000 × 2), block size 2 and 16 bits per sample. Any other layout is rejected.
        /// </summary>
        private static bool CheckWavFormat(byte[] buf)
        {
            // フォーマットID
            if (1 != BitConverter.ToUInt16(buf, 0))
            {
                return false;
            }
            // チャンネル数（１）
            if (1 != BitConverter.ToUInt16(buf, 2))
            {
                return false;
            }
            // サンプリングレート（４８KHｚ）
            if (48000 != BitConverter.ToUInt32(buf, 4))
            {
                return false;
            }
            // データ速度
            if (96000 != BitConverter.ToUInt32(buf, 8))
            {
                return false;
            }
            // ブロックサイズ（１６ビット＝２バイト）
            if (2 != BitConverter.ToUInt16(buf, 12))
            {
                return false;
            }
            // サンプルあたりのビット数（１６ビット）
            if (16 != BitConverter.ToUInt16(buf, 14))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each entry is either a WAV file (non-empty Path) or, with an empty Path, a gap of
        /// Interval milliseconds of silence.
        /// </summary>
        public class WavJoinInfo
        {
            public string Path;
            public uint Interval;
        }

        //**********************************************
        //
        //　Function Name : JoinWavFile
        //
        //　Parameter     : info：wavファイル情報
        //
        //　Return        : false：エラー
        //
        //　Outline       :  info情報からwavファイルを作成する
        //**********************************************
        public static WavFileResult JoinWavFile(WavJoinInfo[] info, ref string output, bool rename = true)
        {
            // Calls cb on the path and, when it throws and rename is true, retries with a numbered
            // name: "out.wav", then "out0.wav", "out1.wav", and so on up to 100 attempts. It
            // returns the name it last tried.
            Func<string, Action<string>, string> opener = (p, cb) =>
            {
                var dst = p;
                var dir = Path.GetDirectoryName(dst);
                var name = Path.GetFileNameWithoutExtension(dst);
                var ext = Path.GetExtension(dst);
                Directory.CreateDirectory(dir);
                for (int i = 0; i < 100; i++)
                {
                    try
                    {
                        // リトライ回数が最大を超えていれば例外を投げる
                        cb(dst);
                        break;
                    }
                    catch(Exception e)
                    {
                        if (!rename || i == 100)
                            throw e;
                        dst = Path.Combine(dir, name + i.ToString() + ext);
                        continue;
                    }
                }
                return dst;
            };

            // フォーマット取得用
            byte[] fmt = null;

            // データ保持用
            Dictionary<WavJoinInfo, byte[]> sound = new Dictionary<WavJoinInfo, byte[]>(info.Length);

            // シリーズファイルの情報を読み込む
            foreach (var item in info.Where(x => !String.IsNullOrEmpty(x.Path)))
            {
                byte[] data;

                // Every file is fully read before the output is opened, and the first file that
                // fails aborts with its result. fmt ends up holding the fmt chunk of the last file
                // read.
                var result = ParseWavFile(item.Path, false, out fmt, out data);
                if (result != WavFileResult.Succeeded)
                {
                    return result;
                }

                // データ保持
                sound[item] = data;
            }

            // 音声データがなかった場合のデフォルト値
            if (fmt == null)
            {
                // When no entry has a file, this default carries the same values CheckWavFormat
                // requires.
                fmt = new byte[]
                {
                    0x01, 0x00,				// フォーマットID
                    0x01, 0x00,				// チャンネル数（１）
                    0x80, 0xBB, 0x00, 0x00,	// サンプリングレート（４８KHｚ）
                    0x00, 0x77, 0x01, 0x00,	// データ速度
                    0x02, 0x00,				// ブロックサイズ（１６ビット＝２バイト）
                    0x10, 0x00				// サンプルあたりのビット数（１６ビット）
                };
            }

            // awkファイル名を変更しながら開く
            FileStream fs = null;
            try
            {
                // output is updated to the name that was actually opened.
                output = opener(output, x => fs = new FileStream(x, FileMode.Create, FileAccess.Write, FileShare.None));

                // This is reached when every retry failed, so no stream was assigned.
                if (fs == null)
                {
                    return WavFileResult.Failed;
                }

                using (var bw = new BinaryWriter(fs))
                {
                    // この値は、チャネル数、サンプリングレート、ビット/サンプルから
                    var rate = BitConverter.ToUInt32(fmt, 8);
                    // Concatenates the entries in order. A loaded file contributes its samples,
                    // ignoring Interval. Otherwise rate × Interval / 1000 zero bytes are added,
                    // for example 96000 × 500 / 1000 = 48000 bytes for 500 ms. Aggregate without a
                    // seed throws when info is empty.
                    var data = info.Select(x =>
                    {
                        byte[] bytes;
                        if (sound.TryGetValue(x, out bytes))
                        {
                            // 音声
                            return (IEnumerable<byte>)bytes;
                        }
                        // 無音
                        return Enumerable.Repeat((byte)0, (int)(rate * x.Interval / 1000));
                    }).Aggregate((x, y) => x.Concat(y)).ToArray();

                    // RIFFヘッダ
                    bw.Write('R');
                    // BinaryWriter writes each of these ASCII chars as a single byte.
                    bw.Write('I');
                    bw.Write('F');
                    bw.Write('F');
                    // nCountより後の長さ
                    bw.Write((UInt32)(12 + fmt.Length + 8 + data.Length));

                    // RIFFフォーマット
                    bw.Write('W');
                    bw.Write('A');
                    bw.Write('V');
                    bw.Write('E');

                    // fmt チャンク
                    bw.Write('f');
                    bw.Write('m');
                    bw.Write('t');
                    bw.Write(' ');

                    // フォーマットサイズ
                    bw.Write((UInt32)fmt.Length);
                    bw.Write(fmt);

                    // dataチャンク
                    bw.Write('d');
                    bw.Write('a');
                    bw.Write('t');
                    bw.Write('a');

                    // 総サンプルバイト
                    bw.Write((UInt32)data.Length);
                    bw.Write(data);
                }

                // The RIFF size written above is "WAVE" (4) + fmt header (8) + fmt + data header
                // (8) + data. With 16 fmt bytes and 48000 data bytes it is 48036, which is the
                // file length minus 8, as ParseWavFile checks.
                return WavFileResult.Succeeded;
            }
            finally
            {
                // Releases the stream on every path, including an exception before the
                // BinaryWriter took it over. A second Dispose after the writer closed it has no
                // effect.
                fs?.Dispose();
            }
        }

        /// <summary>
        /// WastedChunkExist means bytes follow the data chunk. Failed means no output file could be
        /// opened.
        /// </summary>
        public enum WavFileResult
        {
            Succeeded,
            FormatError,
            WastedChunkExist,
            Failed
        }
    }
}
