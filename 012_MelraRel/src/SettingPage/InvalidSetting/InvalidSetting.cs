/*
 * Defines the common shape of one settings validation rule: a check fills a target object whose
 * presence means an error exists, and display rows for that error are built from it. Check filters
 * a rule by its type flags and error level, clears earlier results, then calls the subclass's
 * createCheckList, which writes straight into the target field. Header and Content are built on
 * first read and cached until Clear or ResetDetail sets them back to null. CorrectError later uses
 * PanelType to switch the main window to the page where the error can be fixed.
 */
using ResourceServiceLib.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MelraRel.SettingPage.InvalidSetting
{
	public abstract class InvalidSetting : INotifyPropertyChanged
	{
		/// <summary>
		/// Result of the last check as produced by createCheckList; any non-null value counts as an
		/// error, so IsErrorExist depends only on whether it is set.
		/// </summary>
		private object targets_;
		/// <summary>
		/// Optional injected data sources; when left null, the Vxd, Vxp and Vxt properties fall
		/// back to the shared instances.
		/// </summary>
		private XDocMan Vxd_;
		private DataClass.VXP Vxp_;
		private DataClass.VXT Vxt_;

		/// <summary>
		/// Cached display rows, filled by the subclass's construct methods and set back to null by
		/// ResetDetail.
		/// </summary>
		protected string[] header_;
		protected List<Detail> content_;

		public class Detail
		{
			public object[] Content { get; set; }
			public string CorrectWay { get; set; }
			public object CorrectInfo { get; set; }
		}

		/// <summary>
		/// Bit flags so a caller can pass several levels at once: Required is 4|8|16 = 28 and All
		/// is 1|2|4|8|16 = 31, while Upload (256) lies outside All.
		/// </summary>
		[FlagsAttribute]
		public enum eErrorLevel : int
		{
			Lowest = 0x01 << 0,
			BelowNormal = 0x01 << 1,
			Normal = 0x01 << 2,
			AboveNormal = 0x01 << 3,
			Highest = 0x01 << 4,
			Upload = 0x01 << 8,
			Required = Normal | AboveNormal | Highest,
			All = Lowest | BelowNormal | Normal | AboveNormal | Highest,
		}

		public abstract InvalidType Type { get; }

		public abstract WindowCommandParam PanelType { get; }

		protected abstract void constructHeader();

		protected abstract void constructContent();

		/// <summary>
		/// Builds the error targets and returns true with a non-null target when errors are found.
		/// </summary>
		protected abstract bool createCheckList(bool any, out object tar);

		public InvalidSetting( XDocMan vxd = null, DataClass.VXP vxp = null, DataClass.VXT vxt = null )
		{
			Vxd_ = vxd;
			Vxp_ = vxp;
			Vxt_ = vxt;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Setting through this property notifies listeners that IsErrorExist may have changed.
		/// </summary>
		protected object Targets
		{
			get { return targets_; }
			set
			{
				targets_ = value;
				RaisePropertyChanged( "IsErrorExist" );
			}
		}

		public XDocMan Vxd
		{
			get { return Vxd_ ?? XDocMan.Instance; }
		}

		public DataClass.VXP Vxp
		{
			get { return Vxp_ ?? DataClass.VXP.Ins; }
		}

		public DataClass.VXT Vxt
		{
			get { return Vxt_ ?? DataClass.VXT.Ins; }
		}

		public virtual eErrorLevel ErrorLevel
		{
			get { return eErrorLevel.Normal; }
		}

		public virtual string PanelName
		{
			get { return getPanelName( PanelType ); }
		}

		public virtual string Description
		{
			get { return string.Empty; }
		}

		public virtual bool IsErrorExist
		{
			get { return targets_ != null; }
		}

		public string[] Header
		{
			get
			{
				if ( header_ != null )
					return header_;

				// If the subclass leaves header_ null, a new empty array is returned and nothing
				// is cached, so constructHeader runs again on the next read.
				constructHeader();

				// Resetは禁止。個別にNullクリアのこと。
				return header_ ?? Enumerable.Empty<string>().ToArray();
			}
		}

		public List<Detail> Content
		{
			get
			{
				if ( content_ != null )
					return content_;

				constructContent();

				// Resetは禁止。個別にNullクリアのこと。
				return content_ ?? Enumerable.Empty<Detail>().ToList();
			}
		}

		/// <summary>
		/// Drops the check result and the cached rows, so the next Header or Content read rebuilds
		/// them.
		/// </summary>
		public virtual void Clear()
		{
			targets_ = null;
			ResetDetail();
		}

		public virtual void ResetDetail()
		{
			header_ = null;
			content_ = null;
		}

		/// <summary>
		/// Acts only while an error exists; the page change is queued on the UI dispatcher, so true
		/// is returned before the jump happens.
		/// </summary>
		public virtual bool CorrectError( Detail detail )
		{
			if ( IsErrorExist )
			{
				Application.Current.Dispatcher.BeginInvoke( new Action( () =>
					{
						jumpPage( detail );
					} ) );

				return true;
			}

			return false;
		}
		protected virtual void jumpPage( Detail detail )
		{
			// Does nothing when there is no main window.
			ApplicationContext.Instance.MainWindow?.ChangeMainWindow( PanelType );
		}

		public virtual bool Check( bool any, InvalidType type, eErrorLevel errLv, bool continuity )
		{
			try
			{
				// Rules whose type flags share no bit with the requested type are skipped and keep
				// their earlier result.
				if ( ( Type & type ) == InvalidType.None )
					return IsErrorExist;

				// With continuity set, an earlier result survives, so the level test below can
				// still rerun a rule that already failed.
				if ( !continuity )
					Clear();

				// A rule runs when it already has an error or its own level is included in errLv;
				// for example the default Normal (4) runs under Required (28) but not under
				// BelowNormal (2).
				if ( IsErrorExist || errLv.HasFlag( ErrorLevel ) )
					return Check( any, type );
			}
			catch ( Exception )
			{
			}

			// Reached for skipped levels and after any exception, both reported as no error.
			return false;
		}

		public virtual bool Check( bool any, InvalidType type )
		{
			if ( ( Type & type ) == InvalidType.None )
				return IsErrorExist;

			// Clearing also drops rows built from the old targets; the out parameter then
			// overwrites targets_ with the new result.
			Clear();
			return createCheckList( any, out targets_ );
		}

		protected virtual string getPanelName( WindowCommandParam type )
		{
			switch ( type )
			{
				case WindowCommandParam.basicSetting: return Resources.UiViewMenu_BasicSetting;
				case WindowCommandParam.systemCombination: return Resources.UiCombine_SystemCombine;
				case WindowCommandParam.configSetting: return Resources.UiViewMenu_ConfigSetting;
				case WindowCommandParam.ampSetting: return Resources.UiViewMenu_AmpSetting;
				case WindowCommandParam.stbAmpSetting: return Resources.UiViewMenu_StbampSetting;
				case WindowCommandParam.systemSetting: return Resources.UiViewMenu_NetworkSetting;
				case WindowCommandParam.svSetting: return Resources.UiViewMenu_SvSetting;
				case WindowCommandParam.evRegist: return Resources.UiViewMenu_EvRegist;
				case WindowCommandParam.prioritySetting: return Resources.UiViewMenu_PrioritySetting;
				// Pattern and event pages use different titles in Simple setting mode.
				case WindowCommandParam.patternSetting:
					return PcDataSetting.Instance.SettingMode == DataClass.SettingMode.Simple
						? Resources.UiPattern_ConfigBroadcast
						: Resources.UiViewMenu_PatternSetting;
				case WindowCommandParam.eventSetting:
					return PcDataSetting.Instance.SettingMode == DataClass.SettingMode.Simple
						? Resources.UiEvent_ConfigBroadcastStartup
						: Resources.UiViewMenu_EventSetting;
				case WindowCommandParam.soundAdjSetting: return Resources.UiViewMenu_SoundAdjSetting;
				case WindowCommandParam.svMailSetting: return Resources.UiViewMenu_MailSetting;
				case WindowCommandParam.mismatchWindow: return Resources.UiTopWindow_SettingMismatch;
				case WindowCommandParam.timerSetting: return Resources.UiViewMenu_TimerSetting;
				// Panels not listed get an empty name.
				default: return string.Empty;
			}
		}

		public virtual void RaisePropertyChanged( [CallerMemberName]string propertyName = null )
		{
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( propertyName ) );
		}
	}
}
