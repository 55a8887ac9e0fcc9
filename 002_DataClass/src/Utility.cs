/*
 * Static helpers and extension methods used across the data classes: building a Map from a
 * sequence, converting IPv4 text to and from an integer, a file checksum, path normalization and
 * comparison, string-to-value parsing, and searches of the WPF visual tree. The methods do not
 * depend on each other, except that PathGetParent, DirectoryMove and PathCompare trim trailing
 * separators through PathRemoveBackslash first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Media;

namespace DataClass
{
	public static class Utility
	{
		/// <summary>
		/// Mapに変換
		/// </summary>
		public static Map<TKey , TSource> ToMap<TSource , TKey>( this IEnumerable<TSource> source , Func<TSource , TKey> keySelector )
		{
			// A null selector is rejected before anything is read, and a null source fails at the
			// foreach. Elements go into the Map through Add in source order, keyed by the
			// selector's result.
			if( keySelector == null ) throw new ApplicationException( $"{nameof( keySelector )} is null" );
			var ret = new Map<TKey , TSource>();
			foreach( var s in source ) ret.Add( keySelector( s ) , s );
			return ret;
		}
		/// <summary>
		/// Mapに変換
		/// </summary>
		public static Map<TKey , TValue> ToMap<TSource , TKey , TValue>( this IEnumerable<TSource> source , Func<TSource , TKey> keySelector , Func<TSource , TValue> elementSelector )
		{
			// Both selectors are checked first, so a null one fails before any partial Map is
			// built.
			if( keySelector == null ) throw new ApplicationException( $"{nameof( keySelector )} is null" );
			if( elementSelector == null ) throw new ApplicationException( $"{nameof( elementSelector )} is null" );
			var ret = new Map<TKey , TValue>();
			foreach( var s in source ) ret.Add( keySelector( s ) , elementSelector( s ) );
			return ret;
		}
		/// <summary>
		/// IPアドレス文字列を数値に変換
		/// </summary>
		public static uint IpToUint( string ip , uint def = 0 )
		{
			if( IPAddress.TryParse( ip , out var addr ) ) {
				return addr.GetAddressBytes().Select( x => ( uint ) x ).Aggregate( ( x , y ) => ( x << 8 | y ) );
			}
			return def;
		}
		/// <summary>
		/// IPアドレス/サブネットマスクバイト値を文字列に変換
		/// </summary>
		public static string ToBytesSplit( this uint v ) => $"{( v >> 24 ) & 0xff}.{( v >> 16 ) & 0xff}.{( v >> 8 ) & 0xff}.{v & 0xff}";

		/// <summary>
		/// チェックサム算出
		/// </summary>
		/// <param name="path">ファイルパス</param>
		public static uint CalcSumCheckCRC32( string path )
		{
			// The register starts with all bits set. If opening or reading throws, the catch
			// swallows the exception and the register is returned as it stood at that point.
			var crc = 0xffffffffu; //uint.MaxValue
			try {
				using( var fs = new FileStream( path , FileMode.Open , FileAccess.Read , FileShare.Read ) ) {
					// Reverses the low len bits of v by copying bit i of the original into bit
					// len-1-i. Bits above len keep their values.
					Func<uint , int , uint> BitRev = ( v , len ) =>
					{
						var k = v;
						for( var i = 0; i < len; ++i , k >>= 1 ) {
							if( ( k & 1 ) != 0 ) {
								v |= ( uint ) ( 1L << ( len - 1 - i ) );
							}
							else {
								v &= ~( uint ) ( 1L << ( len - 1 - i ) );
							}
						}
						return v;
					};
					int c;
					while( ( c = fs.ReadByte() ) != -1 ) {
						// Each byte is bit-reversed and XORed into the top 8 bits of the register.
						// Eight shift steps then XOR in the polynomial whenever the top bit is
						// set.
						var t = BitRev( ( uint ) c , 8 );
						crc ^= ( t << 24 );
						for( var i = 0; i < 8; ++i ) {
							if( ( crc & 0x80000000 ) != 0 ) crc = ( crc << 1 ) ^ 0x04C11DB7;
							else crc <<= 1;
						}
					}
					// The finished register is bit-reversed as a whole and inverted to give the
					// result.
					return 0xffffffff ^ BitRev( crc , 32 ); //uint.MaxValue
				}
			}
			catch { }
			return crc;
		}
		/// <summary>
		/// パス末尾に\追加
		/// </summary>
		/// <param name="path">対象文字列</param>
		/// <returns>変換後</returns>
		public static string PathAddBackslash( string path )
		{
			var BackSlash1 = Path.DirectorySeparatorChar.ToString();
			var BackSlash2 = Path.AltDirectorySeparatorChar.ToString();
			// A path that already ends in either separator, or in the volume separator, is
			// returned unchanged, so on Windows "C:" stays "C:". Otherwise the alternate separator
			// is appended only if the path already contains one: "a/b" becomes "a/b/".
			if( !path.EndsWith( BackSlash1 ) && !path.EndsWith( BackSlash2 ) ) {
				if( !path.EndsWith( Path.VolumeSeparatorChar.ToString() ) ) {
					path += path.Contains( BackSlash2 ) ? BackSlash2 : BackSlash1;
				}
			}
			return path;
		}
		/// <summary>
		/// パス末尾の'\','/'削除
		/// </summary>
		/// <param name="path">対象文字列</param>
		/// <returns>変換後</returns>
		public static string PathRemoveBackslash( string path ) => path.TrimEnd( Path.DirectorySeparatorChar , Path.AltDirectorySeparatorChar );
		/// <summary>
		/// 親パス取得
		/// </summary>
		/// <param name="path">対象のパス</param>
		/// <param name="dir"><paramref name="path"/>にファイル名が含まれていないことが確実な場合はtrue</param>
		public static string PathGetParent( string path , bool dir ) => Path.GetDirectoryName( dir ? PathRemoveBackslash( path ) : path );
		/// <summary>
		/// ディレクトリを移動
		/// </summary>
		/// <param name="src">移動元</param>
		/// <param name="dst">移動先</param>
		public static void DirectoryMove( string src , string dst )
		{
			// Directory.Move needs the destination's parent to exist, so that parent is created
			// first. The trailing separator is trimmed so that GetDirectoryName yields dst's real
			// parent.
			Directory.CreateDirectory( Path.GetDirectoryName( PathRemoveBackslash( dst ) ) );
			Directory.Move( src , dst );
		}
		/// <summary>
		/// 2つのパスを比較
		/// </summary>
		/// <param name="src">パス1</param>
		/// <param name="dst">パス2</param>
		/// <returns>一致している場合true</returns>
		public static bool PathCompare( string src , string dst )
			=> PathRemoveBackslash( src ).Replace( Path.AltDirectorySeparatorChar , Path.DirectorySeparatorChar ).ToUpper() ==
			PathRemoveBackslash( dst ).Replace( Path.AltDirectorySeparatorChar , Path.DirectorySeparatorChar ).ToUpper();
		/// <summary>
		/// <paramref name="value"/>を<typeparamref name="T"/>型の値に変換
		/// </summary>
		/// <typeparam name="T">値の型</typeparam>
		/// <param name="value">変換する値</param>
		/// <param name="def">変換不可の場合に返す値</param>
		public static T ToValue<T>( this string value , T def = default ) where T : struct
		{
			// IsValid is checked before converting, so bad text returns def and does not throw:
			// "12".ToValue<int>() gives 12, and "x".ToValue(5) gives 5.
			var conv = System.ComponentModel.TypeDescriptor.GetConverter( typeof( T ) );
			return ( T ) ( conv.IsValid( value ) ? conv.ConvertFromString( value ) : def );
		}
		/// <summary>
		/// <paramref name="value"/>を<typeparamref name="T"/>型の値に変換
		/// </summary>
		/// <typeparam name="T">列挙型名</typeparam>
		/// <param name="value">変換する値</param>
		/// <param name="def">変換不可の場合に返す値</param>
		public static T ToEnum<T>( this string value , T def ) where T : struct => System.Enum.TryParse( value , out T ret ) ? ret : def;
		/// <summary>
		/// リソースサービスに混在しているアプリケーションシステムDLLと描画用DLLのバージョンが異なることによるアプリケーション例外を回避
		/// </summary>
		/// <typeparam name="T">目的の型。アプリケーションで参照されているバージョンの型を使用する必要がある</typeparam>
		/// <param name="container"></param>
		/// <returns>目的の型を返す。見つからない場合はnullを返す。</returns>
		public static DependencyObject GetParentElement<T>( DependencyObject container )
		{
			// Walks up the visual parents starting at container itself, so a container that is
			// already a T is returned. Reaching the root yields null.
			var parent = container;
			for( ; parent != null && !( parent is T ) ; parent = VisualTreeHelper.GetParent( parent ) ) ;
			return parent;
		}
		/// <summary>
		/// リソースサービスに混在しているアプリケーションシステムDLLと描画用DLLのバージョンが異なることによるアプリケーション例外を回避
		/// </summary>
		/// <typeparam name="T">目的の型。アプリケーションで参照されているバージョンの型を使用する必要がある</typeparam>
		/// <param name="container"></param>
		/// <returns>目的の型を返す。見つからない場合はnullを返す。</returns>
		public static DependencyObject GetChildElement<T>( DependencyObject container )
		{
			// Searches depth-first in child order, going into each non-T child before its next
			// sibling, and stops at the first match. The container itself is never tested, and a
			// null or childless container yields null.
			if( container != null ) {
				for( int count = 0 ; count < VisualTreeHelper.GetChildrenCount( container ) ; count++ ) {
					var child = VisualTreeHelper.GetChild( container , count );
					if( !( child is T ) ) {
						child = GetChildElement<T>( child );
					}
					if( child != null ) {
						return child;
					}
				}
			}
			return null;
		}
	}
}
