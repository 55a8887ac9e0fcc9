/*
 * Base for a settings object stored as a 128-byte header followed by a run of tagged frames. Load
 * calls PreLoad and checks the header's signature and version. It then splits the rest of the file
 * into Tag records in a growing buffer, passes each to the derived AnalyzeFrame and gathers the
 * returned frames for AfterLoad. Save mirrors this with PreSave, WriteHeader, repeated WriteFrame
 * and AfterSave. Both run their After step even when an exception was caught. Every assignment to
 * IsModified bumps ModifiedCounter and raises DataModified.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Reflection;

namespace DataClass
{
    public abstract class SettingsBase : IDisposable
    {
        public enum rcode : uint { Succeeded, Unsupported, Failed, FailedCallback }

        /// <summary>
        /// Set once in the static constructor from the entry assembly's version. Each part is cast
        /// to byte, so a build number of 300 becomes 44.
        /// </summary>
        public static readonly VXVersion PcToolVersion;
        /// <summary>
        /// Every header is read and written as exactly this many bytes. The frames start right
        /// after it.
        /// </summary>
        protected const int HeaderLength = 128;
        private bool IsModified_;

        public VXVersion FileVersion { get; set; } = (VXVersion)0u;
        public VXVersion ToolVersion { get; set; } = (VXVersion)0u;
        public virtual VXVersion CurrentToolVersion { get { return PcToolVersion; } }
        public abstract string HeaderSig { get; }
        public abstract VXVersion CurrentFileVersion { get; }
        /// <summary>
        /// The setter runs on every assignment, even one that does not change the value. So
        /// Initialize, AfterLoad and AfterSave each increment ModifiedCounter and raise
        /// DataModified.
        /// </summary>
        public bool IsModified
        {
            get { return IsModified_; }
            set
            {
                ModifiedCounter = ModifiedCounter + 1ul;
                IsModified_ = value;
                OnDataModified();
            }
        }
        public ulong ModifiedCounter { get; set; }
        public event EventHandler DataModified;

        static SettingsBase()
        {
            var version = Assembly.GetEntryAssembly().GetName().Version;
            PcToolVersion = new VXVersion((byte)version.Major, (byte)version.Minor, (byte)version.Build);
        }
        /// <summary>
        /// Reads only the header. Any exception, such as a missing or locked file, gives false. On
        /// success the header check also stores the file's version in FileVersion, so this call
        /// changes the object.
        /// </summary>
        public bool IsSupported(string path)
        {
            try
            {
                using (var fs = File.OpenRead(path))
                {
                    return AnalyzeHeader(fs, new AdditionalInfo(path) { Version = FileVersion });
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Called from PreLoad and from AfterLoad after a failed or unsupported load. Clearing
        /// IsModified here also raises DataModified.
        /// </summary>
        public virtual void Initialize()
        {
            FileVersion = (VXVersion)0u;
            ToolVersion = (VXVersion)0u;
            IsModified = false;
        }
        /// <summary>
        /// The base has nothing to copy and returns false.
        /// </summary>
        public virtual bool Copy(SettingsBase src)
        {
            return false;
        }
        public virtual void OnPropertyChanged(DataFrame df, string property)
        {
        }
        public virtual void OnDataModified()
        {
            DataModified?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// Moves every DataModified handler to ins and clears this instance's list. Afterwards,
        /// changes to this object notify no one.
        /// </summary>
        public virtual void EventMigration(SettingsBase ins)
        {
            if (DataModified != null)
            {
                foreach (var it in DataModified.GetInvocationList().OfType<EventHandler>())
                {
                    ins.DataModified += it;
                }
                DataModified = null;
            }
        }
        public virtual rcode Load(string path) { return Load(new AdditionalInfo(path)); }
        /// <summary>
        /// ret stays Failed if an exception is caught. It becomes Unsupported if the header is
        /// rejected, and Succeeded only when the read loop reaches end of file. AfterLoad then runs
        /// in every case with whatever frames were cached, and may change the result.
        /// </summary>
        protected virtual rcode Load(AdditionalInfo p)
        {
            Log.OperationLog.Write($"SettingsBase.Load - start. Info=[{p}]");

            rcode ret = rcode.Failed;
            // Frames are grouped by FrameId, then by Key. A later frame with the same FrameId and
            // Key replaces the earlier one.
            Map<ushort, Map<UInt32, DataFrame>> dfCache = new Map<ushort, Map<uint, DataFrame>>(4099);
            try
            {
                PreLoad(p);

                using (var fs = File.OpenRead(p.Path))
                {
                    if (!AnalyzeHeader(fs, p))
                    {
                        ret = rcode.Unsupported;
                    }
                    else
                    {
                        // tagIdx marks where the next unparsed tag starts in readBuff, and tagEIdx
                        // is the end of valid data. Both start at 0, so the first pass only fills
                        // the buffer.
                        Tag tag = null;
                        int tagIdx = 0;
                        int tagEIdx = 0;
                        try
                        {
                            Log.OperationLog.Write($"SettingsBase.Load - AnalyzeFrame. Ver={Utility.ToBytesSplit((uint)p.Version)}");

                            // Starts at 32 KB and doubles whenever the remaining bytes plus the
                            // next tag would not fit.
                            byte[] readBuff = new byte[32768];
                            while (true)
                            {
                                // The payload length sits in bytes 10–11 of the tag header. It is
                                // read only when all 12 header bytes are in the buffer; otherwise
                                // length 0 forces a refill.
                                ushort length = (tagIdx + Tag.Length > tagEIdx) ? (ushort)0 : BitConverter.ToUInt16(readBuff, tagIdx + 10);
                                // If the whole tag is not in the buffer, the unparsed remainder
                                // moves to the front and the file fills the rest. Example: with
                                // valid data ending at 32768 and a tag starting at 32760, remain
                                // is 8 and shorter than a header. Those 8 bytes are copied to
                                // index 0, and up to 32760 more are read after them.
                                if (tagIdx + Tag.Length + length > tagEIdx)
                                {
                                    int remain = tagEIdx - tagIdx;
                                    byte[] swap = readBuff;
                                    // The buffer grows by one doubling per pass. If that is still
                                    // too small, the next pass finds the tag incomplete again and
                                    // doubles once more.
                                    if (remain + Tag.Length + length > readBuff.Length) readBuff = new byte[readBuff.Length << 1];
                                    Buffer.BlockCopy(swap, tagIdx, readBuff, 0, remain);
                                    tagEIdx = fs.Read(readBuff, remain, readBuff.Length - remain);
                                    // Read returns 0 only at end of file. The loop then ends, and
                                    // any trailing bytes that do not form a whole tag are dropped
                                    // without an error.
                                    if (tagEIdx == 0) break;
                                    tagEIdx += remain;
                                    tagIdx = 0;
                                    continue;
                                }

                                // Tag copies its payload out of readBuff, so later refills and
                                // moves in the buffer do not change it.
                                tag = new Tag(readBuff, tagIdx);
                                // AnalyzeFrame returns null for a tag that yields no frame, and
                                // that tag is skipped.
                                var df = AnalyzeFrame(tag, p);
                                if (df != null)
                                {
                                    if (!dfCache.TryGetValue(df.FrameId, out var map))
                                    {
                                        dfCache.Add(df.FrameId, map = new Map<uint, DataFrame>());
                                    }
                                    map[df.Key] = df;
                                }
                                tagIdx += Tag.Length + length;
                                // Cleared so that the error log names a tag only while it is being
                                // analyzed.
                                tag = null;
                            }
                            ret = rcode.Succeeded;
                        }
                        catch (Exception e)
                        {
                            // fs.Position minus tagEIdx is the file offset of the buffer's first
                            // byte, and adding tagIdx gives the failing tag's offset. Example:
                            // after the 128-byte header and a first read, a tag at buffer index
                            // 100 is logged as 228.
                            Log.OperationLog.Write($"SettingsBase.Load - error.[{fs.Position - tagEIdx + tagIdx}][{tag}]\n{e}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.OperationLog.Write("SettingsBase.Load - error.\n" + e.ToString());
            }

            Log.OperationLog.Write($"SettingsBase.Load - AfterLoad. rcode=[{ret}]");
            // Reached on every path, including failures in PreLoad or File.OpenRead, so derived
            // classes can finish or reset state here.
            ret = AfterLoad(ret, dfCache, p);
            Log.OperationLog.Write($"SettingsBase.Load - end. rcode=[{ret}]");
            return ret;
        }
        protected virtual void PreLoad(AdditionalInfo p)
        {
            Initialize();
        }
        protected abstract DataFrame AnalyzeFrame(Tag tag, AdditionalInfo p);
        /// <summary>
        /// Reads at most 128 bytes and passes on only the bytes actually read. A shorter file then
        /// fails the exact length check in the other overload.
        /// </summary>
        protected virtual bool AnalyzeHeader(FileStream fs, AdditionalInfo p)
        {
            byte[] buffer = new byte[HeaderLength];
            return AnalyzeHeader(new ArraySegment<byte>(buffer, 0, fs.Read(buffer, 0, HeaderLength)).ToArray(), p);
        }
        protected virtual bool AnalyzeHeader(byte[] header, AdditionalInfo p)
        {
            // The ASCII signature begins at byte 32 and ends with a NUL, so a longer signature that
            // starts with this one is refused. A short read makes the length check fail.
            if (
                header.Length != HeaderLength
                || Encoding.ASCII.GetString(header, 32, HeaderSig.Length) != HeaderSig
                || header[32 + HeaderSig.Length] != 0
            ) return false;

            // The first three header bytes are major, minor and revision.
            var ver = new VXVersion(header[0], header[1], header[2]);
            // The version reaches the check through VXVersion's implicit uint conversion. The base
            // check accepts any value.
            if (!FileVersionCheck(ver))
            {
                return false;
            }
            // The version is stored both in the load info and in this object.
            p.Version = FileVersion = ver;
            return true;
        }
        protected virtual bool FileVersionCheck(uint version)
        {
            return true;
        }

        /// <summary>
        /// An Unsupported or Failed load calls Initialize to discard partly loaded state, while
        /// other codes keep it. IsModified is cleared in every case, which raises DataModified. The
        /// base does nothing with dfCache.
        /// </summary>
        protected virtual rcode AfterLoad(rcode ret, Map<ushort, Map<UInt32, DataFrame>> dfCache, AdditionalInfo p)
        {
            if (ret == rcode.Unsupported || ret == rcode.Failed)
            {
                Initialize();
            }
            IsModified = false;
            return ret;
        }

        public virtual rcode Save(string path) { return Save(new AdditionalInfo(path)); }
        /// <summary>
        /// FileMode.Create truncates an existing file as soon as it opens. So a header that
        /// WriteHeader refuses leaves an empty file, and an exception in WriteFrame leaves a
        /// partial one, with Failed returned in both cases.
        /// </summary>
        protected virtual rcode Save(AdditionalInfo p)
        {
            Log.OperationLog.Write($"SettingsBase.Save - start. Info=[{p}]");

            rcode ret = rcode.Failed;
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(p.Path));

                PreSave(p);

                using (BinaryWriter br = new BinaryWriter(File.Open(p.Path, FileMode.Create, FileAccess.Write)))
                {
                    if (WriteHeader(br, p))
                    {
                        try
                        {
                            Log.OperationLog.Write("SettingsBase.Save - WriteFrame.");

                            while (WriteFrame(br, p));
                            ret = rcode.Succeeded;

                        }
                        catch (Exception e)
                        {
                            Log.OperationLog.Write($"SettingsBase.Save - error.[{br.BaseStream.Position}]\n" + e.ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.OperationLog.Write("SettingsBase.Save - error.\n" + e.ToString());
            }

            Log.OperationLog.Write($"SettingsBase.Save - AfterSave. rcode=[{ret}]");
            ret = AfterSave(ret, p);
            Log.OperationLog.Write($"SettingsBase.Save - end. rcode=[{ret}]");
            return ret;
        }
        protected virtual void PreSave(AdditionalInfo p)
        {
        }
        protected abstract bool WriteFrame(BinaryWriter br, AdditionalInfo p);
        /// <summary>
        /// The derived overload fills a zeroed 128-byte array. Because it takes the array by ref it
        /// may replace it, and whatever array comes back is written in full.
        /// </summary>
        protected virtual bool WriteHeader(BinaryWriter br, AdditionalInfo p)
        {
            byte[] buffer = Enumerable.Repeat((byte)0, HeaderLength).ToArray();
            if (!WriteHeader(ref buffer, p)) return false;
            br.Write(buffer);
            return true;
        }
        protected abstract bool WriteHeader(ref byte[] header, AdditionalInfo p);

        /// <summary>
        /// Only a successful save clears IsModified, so a failed save leaves the data marked as
        /// changed.
        /// </summary>
        protected virtual rcode AfterSave(rcode ret, AdditionalInfo p)
        {
            if (ret == rcode.Succeeded)
            {
                IsModified = false;
            }
            return ret;
        }

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// The flag makes OnDispose run at most once, however often Dispose is called.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                OnDispose(disposing);
                disposedValue = true;
            }
        }
        protected virtual void OnDispose(bool disposing)
        {
        }
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
