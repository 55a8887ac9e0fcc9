/*
 * Abstract base for a record frame that a SettingsBase owner holds. Subclasses supply the id,
 * payload size, key and binary conversion. The base forwards property changes to both event
 * listeners and the owner. It also runs a validation pass that first collects NG findings, then
 * Fixed findings, and logs whichever outcome applies. XML conversion and the validation checks are
 * hooks that do nothing by default.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

using Log;

namespace DataClass
{
    public abstract class DataFrame : INotifyPropertyChanged
    {
        protected SettingsBase Owner_;
        public enum ValidationResult
        {
            OK,
            Fixed,
            NG,
            Skip,
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // フレームID
        public abstract ushort FrameId { get; }

        // ペイロードサイズ
        public abstract ushort PayloadSize { get; }

        // キー(フレームID+オプション)
        public abstract uint Key { get; }

        // 文字取得
        public abstract string ToKeyString();
        public abstract string ToAttrString();

        // 変換
        public abstract byte[] Serialize(AdditionalInfo p);
        public abstract bool   Deserialize(Tag tag, AdditionalInfo p);

        /// <summary>
        /// The owner may be null; OnPropertyChanged then only raises the local event.
        /// </summary>
        protected DataFrame(SettingsBase owner)
        {
            Owner_ = owner;
        }

        public virtual ushort MinPayloadSize { get { return PayloadSize; } }

        public virtual bool IsValid { get { return true; } }
        public virtual bool IsSave { get { return IsValid; } }
        /// <summary>
        /// Yields this frame only when IsSave is true, and IsSave defaults to IsValid, which
        /// defaults to true.
        /// </summary>
        public virtual IEnumerable<DataFrame> Frames { get { if(IsSave) { yield return this; } } }

        public ValidationResult ValidateState { get; protected set; }
        /// <summary>
        /// Setting this to false resets the state to OK, discarding any earlier NG or Fixed result.
        /// </summary>
        public bool SkipValidate
        {
            get { return ValidateState == ValidationResult.Skip;  }
            set { ValidateState = value ? ValidationResult.Skip : ValidationResult.OK; }
        }

        public virtual void Initialize() 
        {
            ValidateState = ValidationResult.OK;
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name. Listeners on PropertyChanged are
        /// notified first, then the owner.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string property = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
            Owner_?.OnPropertyChanged(this, property);
        }

        /// <summary>
        /// The base returns true only when src is null and init is true, and in that case it resets
        /// through Initialize. Every other combination returns false.
        /// </summary>
        public virtual bool Copy(DataFrame src, bool init = false)
        {
            if((src != null) || !init)
            {
                return false;
            }
            Initialize();
            return true;
        }

        public override string ToString()
        {
            return ToKeyString() + ", " + ToAttrString();
        }

        /// <summary>
        /// Succeeds for OK, Fixed and Skip, and fails only for NG.
        /// </summary>
        public virtual bool FrameCooperation(Map<ushort, Map<uint, DataFrame>> frames)
        {
            return Validate(frames) != ValidationResult.NG;
        }
        /// <summary>
        /// A Skip state is left as it is and returned unchanged. Otherwise ValidateFixed runs only
        /// when ValidateNG yields no lines, so NG takes precedence. The lines of the chosen outcome
        /// are logged after a header line. An OK result writes nothing to the log.
        /// </summary>
        public virtual ValidationResult Validate(Map<ushort, Map<uint, DataFrame>> frames)
        {
            if(ValidateState != ValidationResult.Skip)
            {
                // バリデーション
                ValidateState = ValidationResult.OK;

                var lines = ValidateNG(frames).ToArray();
                if(lines.Length > 0)
                {
                    ValidateState = ValidationResult.NG;
                }
                else
                {
                    lines = ValidateFixed(frames).ToArray();
                    if(lines.Length > 0)
                    {
                        ValidateState = ValidationResult.Fixed;
                    }
                }

                if(ValidateState != ValidationResult.OK)
                {
                    OperationLog.Write($"Validate [{ValidateState}]:" + ToString());
                    foreach(var line in lines)
                    {
                        OperationLog.Write("\t" + line);
                    }
                }
            }

            return ValidateState;
        }

        public virtual IEnumerable<string> ValidateNG(Map<ushort, Map<uint, DataFrame>> frames)
        {
            yield break;
        }

        public virtual IEnumerable<string> ValidateFixed(Map<ushort, Map<uint, DataFrame>> frames)
        {
            yield break;
        }

        // XML変換
        public virtual IEnumerable<XElement> ToXml(bool child) { yield break; }
        public virtual bool FromXml(bool child, params XElement[] elements) { return false; }

        /// <summary>
        /// Allocates 12 bytes more than the payload length, so length 8 gives a 20-byte buffer. The
        /// buffer is passed with the id, length and signature to Tag.BlockCopy at offset 0.
        /// </summary>
        protected static byte[] MakeFrame(ushort frameId, ushort length, params ushort[] signature)
        {
            var result = new byte[12 + length];
            Tag.BlockCopy(result, 0, frameId, length, signature);
            return result;
        }

    }
}
