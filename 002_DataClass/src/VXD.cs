/*
 * Holds one settings dataset on top of SettingsBase as five ID-keyed collections of top-level
 * frames: network areas, unit work areas, emergency sequences, emergency broadcast patterns and
 * failure patterns. The a-prefixed accessors look up an entry by ID and create it when it is
 * absent, and Copy rebuilds every collection through them. During loading, AnalyzeFrame builds a
 * frame object for each tag by its ID. AfterLoad then links the cached frames and registers the
 * top-level ones that passed validation. Frames are written through SaveFrames into a
 * caller-supplied writer, because Save and WriteHeader throw here and Load throws when the object
 * is exactly a VXD.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace DataClass
{
	/// <summary>
	/// VXDデータクラス
	/// </summary>
	public class VXD : SettingsBase
	{
		/// <summary>
		/// サムチェックsumファイル拡張子
		/// </summary>
		public static readonly string SumExt = "sum";
		/// <summary>
		/// 現在のファイルバージョン
		/// </summary>
		public static readonly VXVersion CurrentVersion = new VXVersion( 1 , 0 , 7 );
		/// <summary>
		/// エリア情報関連
		/// </summary>
		public Map<ushort , vxd.df0097_NetworkArea> NetworkArea { get; private set; } = new Map<ushort , vxd.df0097_NetworkArea>();
		/// <summary>
		/// VXユニット作業領域関連
		/// </summary>
		public Map<ushort , vxd.df0009_VX3000Unit_work> Vx { get; protected set; } = new Map<ushort , vxd.df0009_VX3000Unit_work>();
		/// <summary>
		/// 緊急放送起動シーケンス関連
		/// </summary>
		public Map<ushort , vxd.df0045_EmergencySequence> EmergencySequence { get; private set; } = new Map<ushort , vxd.df0045_EmergencySequence>();
		/// <summary>
		/// 緊急放送パターンテーブル関連
		/// </summary>
		public Map<ushort , vxd.df0047_EmergencyBroadcastPattern> EmergencyBroadcastPattern { get; private set; } = new Map<ushort , vxd.df0047_EmergencyBroadcastPattern>();
		/// <summary>
		/// 故障音パターンテーブル関連
		/// </summary>
		public Map<ushort , vxd.df004D_FailurePattern> FailurePattern { get; private set; } = new Map<ushort , vxd.df004D_FailurePattern>();
		/// <summary>
		/// 有効なPM
		/// </summary>
		public IEnumerable<vxd.df0089_VX3000PM> Pm => Vx.Values.Where( x => x.Pm?.IsValid ?? false ).Select( x => x.Pm );
		/// <summary>
		/// 有効なCT
		/// </summary>
		public IEnumerable<vxd.df0086_VX3000CT> Ct => Vx.Values.SelectMany( x => x.Ct.Values.Where( y => y.IsValid ) );
		/// <summary>
		/// エリア情報を取得(未登録の場合は作成)
		/// </summary>
		public vxd.df0097_NetworkArea aNetworkArea( ushort id )
		{
			// An ID at or beyond the DataConst limit gives null, which is why Copy calls through
			// ?. and so drops such entries. Otherwise a missing area is created and stored under
			// that ID, so repeated calls return the same object.
			if( id >= DataConst.MaxNetworkArea ) return null;
			if( !NetworkArea.TryGetValue( id , out var ret ) ) NetworkArea.Add( id , ret = new vxd.df0097_NetworkArea( this , id , true ) );
			return ret;
		}
		/// <summary>
		/// 緊急放送起動シーケンスを取得(未登録の場合は作成)
		/// </summary>
		public vxd.df0045_EmergencySequence aEmergencySequence( ushort id )
		{
			// Same lookup-or-create rule, bounded by MaxEmgSequence.
			if( id >= DataConst.MaxEmgSequence ) return null;
			if( !EmergencySequence.TryGetValue( id , out var ret ) ) EmergencySequence.Add( id , ret = new vxd.df0045_EmergencySequence( this , id , true ) );
			return ret;
		}
		/// <summary>
		/// 緊急放送パターンを取得(未登録の場合は作成)
		/// </summary>
		public vxd.df0047_EmergencyBroadcastPattern aEmergencyBroadcastPattern( ushort id )
		{
			// Same rule, bounded by MaxEmgPattern.
			if( id >= DataConst.MaxEmgPattern ) return null;
			if( !EmergencyBroadcastPattern.TryGetValue( id , out var ret ) ) EmergencyBroadcastPattern.Add( id , ret = new vxd.df0047_EmergencyBroadcastPattern( this , id , true ) );
			return ret;
		}
		/// <summary>
		/// 故障音パターンを取得(未登録の場合は作成)
		/// </summary>
		public vxd.df004D_FailurePattern aFailurePattern( ushort id )
		{
			// Same rule, bounded by MaxFailurePattern.
			if( id >= DataConst.MaxFailurePattern ) return null;
			if( !FailurePattern.TryGetValue( id , out var ret ) ) FailurePattern.Add( id , ret = new vxd.df004D_FailurePattern( this , id , true ) );
			return ret;
		}
		/// <summary>
		/// VXユニット作業領域を取得(未登録の場合は作成)
		/// </summary>
		public vxd.df0009_VX3000Unit_work aVx( ushort id )
		{
			if( id >= DataConst.MaxVxUnit ) return null;
			if( !Vx.TryGetValue( id , out var ret ) ) Vx.Add( id , ret = new vxd.df0009_VX3000Unit_work( this , id , false ) );
			return ret;
		}
		/// <summary>
		/// フレーム作成
		/// </summary>
		/// <param name="id">タグID</param>
		/// <param name="sig">シグネチャ</param>
		/// <param name="payload">データ</param>
		/// <param name="p">追加情報</param>
		public DataFrame AnalyzeFrame( ushort id , ushort[] sig , byte[] payload , AdditionalInfo p )
							   => AnalyzeFrame( new Tag( id , sig , payload ) , p );
		/// <summary>
		/// <see cref="SettingsBase.Load() "/>で読み込み後の処理
		/// </summary>
		/// <param name="dfCache">読み込んだ結果</param>
		public new SettingsBase.rcode AfterLoad( Map<ushort , Map<uint , DataFrame>> dfCache , AdditionalInfo p ) => AfterLoad( SettingsBase.rcode.Succeeded , dfCache , p );
		/// <summary>
		/// フレームを書き込む
		/// <para>対象フレーム
		/// (<see cref="vxd.df0097_NetworkArea"/>
		/// , <see cref="vxd.df0009_VX3000Unit_work"/>
		/// , <see cref="vxd.df0045_EmergencySequence"/>
		/// , <see cref="vxd.df0047_EmergencyBroadcastPattern"/>
		/// , <see cref="vxd.df004D_FailurePattern"/>)</para>
		/// </summary>
		public bool SaveFrames( BinaryWriter br , AdditionalInfo p ) => WriteFrame( br , p );

		/// <summary>
		/// ファイルのシグネチャ
		/// </summary>
		public override string HeaderSig => "VX-3000SYSTEM";
		/// <summary>
		/// 最新バージョン
		/// </summary>
		public override VXVersion CurrentFileVersion => VXD.CurrentVersion;
		/// <summary>
		/// 全データ初期化
		/// </summary>
		public override void Initialize()
		{
			// Base state is reset before the five collections are emptied, and Copy relies on this
			// to start from nothing.
			base.Initialize();
			NetworkArea.Clear();
			Vx.Clear();
			EmergencySequence.Clear();
			EmergencyBroadcastPattern.Clear();
			FailurePattern.Clear();
		}
		/// <summary>
		/// 現在管理対象に登録されているデータを破棄し、他のオブジェクトのデータを自身にコピー
		/// </summary>
		public override bool Copy( SettingsBase src )
		{
			VXD cast;
			// A source that is not a VXD leaves this object untouched and returns false.
			if( ( cast = src as VXD ) == null ) return false;
			// Clearing first keeps entries that exist only here from surviving the copy. Each
			// source entry is then recreated through its accessor and filled by its own Copy, so
			// an ID past a limit is skipped without error.
			Initialize();
			foreach( var item in cast.NetworkArea ) aNetworkArea( item.Key )?.Copy( item.Value , true );
			foreach( var item in cast.Vx ) aVx( item.Key )?.Copy( item.Value , true );
			foreach( var item in cast.EmergencySequence ) aEmergencySequence( item.Key )?.Copy( item.Value , true );
			foreach( var item in cast.EmergencyBroadcastPattern ) aEmergencyBroadcastPattern( item.Key )?.Copy( item.Value , true );
			foreach( var item in cast.FailurePattern ) aFailurePattern( item.Key )?.Copy( item.Value , true );
			// The result is marked modified, but its modification counter is taken from the
			// source.
			IsModified = true;
			ModifiedCounter = cast.ModifiedCounter;
			return true;
		}
		/// <summary>
		/// フレーム解析
		/// </summary>
		/// <param name="tag">タグ</param>
		/// <param name="p">追加情報</param>
		/// <returns>成功した場合はフレーム</returns>
		protected override DataFrame AnalyzeFrame( Tag tag , AdditionalInfo p )
		{
			// Tag IDs outside this list return null. Child frames such as phases, zones, inputs
			// and the failure entries are built here as well, not only the five top-level kinds
			// held in the collections.
			switch( ( VxdTag ) tag.TagId ) {
			case VxdTag.t0045_EmergencySequence: return vxd.df0045_EmergencySequence.Create( this , tag , p );
			case VxdTag.t0046_Phase: return vxd.df0046_Phase.Create( this , tag , p );
			case VxdTag.t0047_EmergencyBroadcastPattern: return vxd.df0047_EmergencyBroadcastPattern.Create( this , tag , p );
			case VxdTag.t0048_Phase: return vxd.df0048_Phase.Create( this , tag , p );
			case VxdTag.t0049_SoundOutput: return vxd.df0049_SoundOutput.Create( this , tag , p );
			case VxdTag.t004A_ZonePattern: return vxd.df004A_ZonePattern.Create( this , tag , p );
			case VxdTag.t004B_Zone: return vxd.df004B_Zone.Create( this , tag , p );
			case VxdTag.t004D_FailurePattern: return vxd.df004D_FailurePattern.Create( this , tag , p );
			case VxdTag.t004F_SystemFailure: return vxd.df004F_SystemFailure.Create( this , tag , p );
			case VxdTag.t0050_VXUnitFailure: return vxd.df0050_VXUnitFailure.Create( this , tag , p );
			case VxdTag.t0051_RMUnitFailure: return vxd.df0051_RMUnitFailure.Create( this , tag , p );
			case VxdTag.t0052_AmpFailure: return vxd.df0052_AmpFailure.Create( this , tag , p );
			case VxdTag.t0053_ZoneFailure: return vxd.df0053_ZoneFailure.Create( this , tag , p );
			case VxdTag.t0054_ExtFauilure: return vxd.df0054_ExtFauilure.Create( this , tag , p );
			case VxdTag.t006C_ExtFauilure2: return vxd.df006C_ExtFauilure2.Create( this , tag , p );
			case VxdTag.t006D_ExtFauilure3: return vxd.df006D_ExtFauilure3.Create( this , tag , p );
			case VxdTag.t006E_ExtFauilure4: return vxd.df006E_ExtFauilure4.Create( this , tag , p );
			case VxdTag.t0074_ControlInputFailure: return vxd.df0074_ControlInputFailure.Create( this , tag , p );
			case VxdTag.t0075_FailureMailNotice: return vxd.df0075_FailureMailNotice.Create( this , tag , p );
			case VxdTag.t0084_IsolateFailure: return vxd.df0084_IsolateFailure.Create( this , tag , p );
			case VxdTag.t0086_VX3000CT: return vxd.df0086_VX3000CT.Create( this , tag , p );
			case VxdTag.t0087_Volume: return vxd.df0087_Volume.Create( this , tag , p );
			case VxdTag.t0088_Key: return vxd.df0088_Key.Create( this , tag , p );
			case VxdTag.t0089_VX3000PM: return vxd.df0089_VX3000PM.Create( this , tag , p );
			case VxdTag.t008A_AudioInputForPM: return vxd.df008A_AudioInputForPM.Create( this , tag , p );
			case VxdTag.t008B_AnalogInput: return vxd.df008B_AnalogInput.Create( this , tag , p );
			case VxdTag.t008C_ControlInput: return vxd.df008C_ControlInput.Create( this , tag , p );
			case VxdTag.t008D_ControlOutput: return vxd.df008D_ControlOutput.Create( this , tag , p );
			case VxdTag.t0097_NetworkArea: return vxd.df0097_NetworkArea.Create( this , tag , p );
			}
			return null;
		}
		/// <summary>
		/// <see cref="SettingsBase.Load() "/>で読み込み後に呼ばれる
		/// </summary>
		/// <param name="ret">rcode</param>
		/// <param name="dfCache">読み込んだ結果</param>
		protected override SettingsBase.rcode AfterLoad( SettingsBase.rcode ret , Map<ushort , Map<uint , DataFrame>> dfCache , AdditionalInfo p )
		{
			// The base result decides whether any linking happens; any code other than Succeeded
			// is returned unchanged.
			ret = base.AfterLoad( ret , dfCache , p );
			if( ret == SettingsBase.rcode.Succeeded ) {
				// Tag groups are ordered by descending TagDependent.Vxd value for their tag and
				// then flattened. Every frame of a higher-ranked group is therefore linked before
				// any frame of a lower one. Validation is switched off on each frame just before
				// FrameCooperation links it to the other cached frames.
				foreach( var item in dfCache.OrderByDescending( x => TagDependent.Vxd( ( VxdTag ) x.Key ) ).SelectMany( x => x.Value.Values ) ) {
					item.SkipValidate = true;
					item.FrameCooperation( dfCache );
				}
				// The null-conditional together with the type pattern skips the block when the
				// lookup for the network-area group yields null. Frames whose validation result is
				// NG are left out, and each remaining one is stored under its own ID.
				if( dfCache[ 0x0097 ]?.Values.Where( x => x.ValidateState != DataFrame.ValidationResult.NG ) is IEnumerable<DataFrame> val ) {
					foreach( var item in val.OfType<vxd.df0097_NetworkArea>() ) NetworkArea[ item.ID ] = item;
				}
				// The same filter then registers emergency sequences, followed by broadcast
				// patterns and failure patterns.
				if( dfCache[ 0x0045 ]?.Values.Where( x => x.ValidateState != DataFrame.ValidationResult.NG ) is IEnumerable<DataFrame> val2 ) {
					foreach( var item in val2.OfType<vxd.df0045_EmergencySequence>() ) EmergencySequence[ item.ID ] = item;
				}
				if( dfCache[ 0x0047 ]?.Values.Where( x => x.ValidateState != DataFrame.ValidationResult.NG ) is IEnumerable<DataFrame> val3 ) {
					foreach( var item in val3.OfType<vxd.df0047_EmergencyBroadcastPattern>() ) EmergencyBroadcastPattern[ item.ID ] = item;
				}
				if( dfCache[ 0x004D ]?.Values.Where( x => x.ValidateState != DataFrame.ValidationResult.NG ) is IEnumerable<DataFrame> val4 ) {
					foreach( var item in val4.OfType<vxd.df004D_FailurePattern>() ) FailurePattern[ item.ID ] = item;
				}
			}
			return ret;
		}
		/// <summary>
		/// <see cref="SettingsBase.Load(string)"/>は使用しない
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override SettingsBase.rcode Load( string path ) => ( GetType() == typeof( VXD ) ) ? throw new NotImplementedException() : base.Load( path );
		/// <summary>
		/// <see cref="SettingsBase.Save(string)"/>は使用しない
		/// </summary>
		[EditorBrowsable( EditorBrowsableState.Never )]
		public override SettingsBase.rcode Save( string path ) => throw new NotImplementedException();
		/// <summary>
		/// ヘッダー作成
		/// </summary>
		/// <param name="header">書き込む値</param>
		protected override bool WriteHeader( ref byte[] header , AdditionalInfo p ) => throw new NotImplementedException();
		/// <summary>
		/// フレーム作成
		/// </summary>
		/// <param name="br">書き込み先</param>
		/// <param name="p">追加情報</param>
		protected override bool WriteFrame( BinaryWriter br , AdditionalInfo p )
		{
			// df holds the frame currently being serialized. If Serialize or the write throws, the
			// wrapping ApplicationException uses that frame's ToString as its message and keeps
			// the original as its inner exception.
			DataFrame df = null;
			try {
				// Output order is fixed: network areas, unit work areas, emergency sequences,
				// broadcast patterns, then failure patterns. Within each group the items are
				// sorted by their Key, and each item writes all frames it lists in Frames.
				foreach( var item in NetworkArea.Values.OrderBy( x => x.Key ).SelectMany( x => x.Frames ) ) br.Write( ( df = item ).Serialize( p ) );
				foreach( var item in Vx.Values.OrderBy( x => x.Key ).SelectMany( x => x.Frames ) ) br.Write( ( df = item ).Serialize( p ) );
				foreach( var item in EmergencySequence.Values.OrderBy( x => x.Key ).SelectMany( x => x.Frames ) ) br.Write( ( df = item ).Serialize( p ) );
				foreach( var item in EmergencyBroadcastPattern.Values.OrderBy( x => x.Key ).SelectMany( x => x.Frames ) ) br.Write( ( df = item ).Serialize( p ) );
				foreach( var item in FailurePattern.Values.OrderBy( x => x.Key ).SelectMany( x => x.Frames ) ) br.Write( ( df = item ).Serialize( p ) );
			}
			catch( Exception ex ) { throw new ApplicationException( df?.ToString() , ex ); }
			return false;
		}
	}
}
