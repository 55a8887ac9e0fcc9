/*
 * Sends raw test byte sequences to a remote unit and stores the replies, running each exchange
 * behind a modal progress dialog. The unit's settings come from the matching unit element in the
 * shared XML document, or from a default element when no element matches. The static Do sends
 * several commands over one connection by calling send_proc without disconnecting. The instance Do
 * sends SendData once and then disconnects. Any error raised inside the dialog is rethrown to the
 * caller after it closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.XPath;

namespace MelraRel.Remote.Control
{
    public class RemoteControlTestUnit : RemoteControlSettingBase
    {
        #region properties

        public int UnitID { set; get; }
        public int Port { set; get; }

        public byte[ ] ReceiveData { set; get; }

        public List<byte> SendData { set; get; } = new List<byte>( );

        #endregion

        /// <summary>
        /// Each command's SendDataB is copied into tu.SendData, and the reply is written back to
        /// its ReceiveDataB. A failed exchange throws, which ends the loop and skips the remaining
        /// commands.
        /// </summary>
        public static void Do( RemoteControlTestUnit tu, params ITestCommand[ ] tc )
        {
            var xUnit = XDocMan.Instance.Xdoc.XPathSelectElement(
                            string.Format( "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']",
                                            tu.UnitID ) );
            if ( xUnit == null )
                xUnit = DefaultElement.UnitConfig_VX3000Unit( tu.UnitID.ToString( ) );
            Remote.Unit.RemoteUnit unit =
                    new Remote.Unit.RemoteUnit( Remote.Unit.RemoteUnitSetting.createRemoteUnit( xUnit ) );
            unit.Port = tu.Port;

            var p = new Progress<bool>( ProgressWaitDialog.MessageType.PcInternalExecute, ( p1 ) =>
            {
                try
                {
                    foreach ( var t in tc )
                    {
                        tu.ReceiveData = null;
                        tu.SendData = t.SendDataB.ToList( );
                        if ( tu.send_proc( unit, p1, false ) )
                        {
                            t.ReceiveDataB = tu.ReceiveData;
                        }
                    }
                }
                finally
                {
                    // The connection is released here once, after all commands, because send_proc
                    // was told to keep it open between commands.
                    unit?.disconnect( );
                    tu._ConnectleaderUnit = null;
                }
                return true;
            } );
            // The dialog's owner is the active window. SingleOrDefault gives null when no window
            // is active and throws when more than one is.
            p.Owner = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>( )
                                          .SingleOrDefault( w => w.IsActive );
            p.ShowDialog( );
            // An error captured while the dialog ran is rethrown here, after the dialog has
            // closed.
            if ( p.Error != null )
                throw p.Error;
        }

        public void Do( )
        {
            ReceiveData = null;

            var xUnit = XDocMan.Instance.Xdoc.XPathSelectElement(
                           string.Format( "//VX3000System/SystemPreset/UnitConfig/VX-3000Unit[@ID='{0}']",
                                           UnitID ) );
            if ( xUnit == null )
                xUnit = DefaultElement.UnitConfig_VX3000Unit( UnitID.ToString( ) );
            Remote.Unit.RemoteUnit unit =
                    new Remote.Unit.RemoteUnit( Remote.Unit.RemoteUnitSetting.createRemoteUnit( xUnit ) );
            unit.Port = Port;

            var p = new Progress<bool>( ProgressWaitDialog.MessageType.PcInternalExecute, ( p1 ) =>
              {
                  return send_proc( unit, p1 );
              } );
            p.Owner = System.Windows.Application.Current.Windows.OfType<System.Windows.Window>( )
                                          .SingleOrDefault( w => w.IsActive );
            p.ShowDialog( );
            if ( p.Error != null )
                throw p.Error;
        }

        protected bool send_proc( Remote.Unit.RemoteUnit target, Progress<bool> progress
                                                          , bool disconnect = true )
        {
            Remote.Unit.RemoteUnit unit = target;
            try
            {
                // A leader connection that is still open is reused only when the target is a
                // leader with the same IP address and port. Otherwise that connection is closed
                // and cleared before a new one is opened.
                if ( _ConnectleaderUnit?.IsConnect == true )
                {
                    if ( unit.isLeader( ) && _ConnectleaderUnit.RemoteUnitSetting.IPAddress == unit.RemoteUnitSetting.IPAddress &&
                    _ConnectleaderUnit.Port == unit.Port )
                        unit = _ConnectleaderUnit;
                    else
                    {
                        _ConnectleaderUnit.disconnect( );
                        _ConnectleaderUnit = null;
                    }
                }

                // The result must be exactly true, so a false result or a null unit both become an
                // exception.
                if ( unit?.connect( null, false ) != true )
                    throw new ApplicationException( "connect error." );

                // A missing result, response or receive buffer anywhere in this chain gives null,
                // which is treated as a failure.
                ReceiveData = unit.SendTest( SendData.ToArray( ) )?.ResponseData?.receive;
                if ( ReceiveData == null )
                    throw new ApplicationException( "send/receive error." );
                return true;
            }
            finally
            {
                // With disconnect false the unit stays open, and the caller must close it later.
                if ( disconnect )
                {
                    unit?.disconnect( );
                    _ConnectleaderUnit = null;
                }
            }
        }
    }
}
