/*
 * Loads mail logs into LogList and keeps them in step with language and connection changes. The
 * constructor subscribes to ResourceService language changes and registers a handler with
 * NotifyPropertyUtil; Dispose removes both, so it must run when the view goes away.
 * DoReceiveMailLog fetches log paths, parses each one, keeps only the valid ones, sorts them and
 * replaces LogList. When the connection drops, the list is cleared on the UI thread.
 */
using ClassLibrary;
using ResourceServiceLib;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using MelraRel.Remote.Control;
using MelraRel.Utility;
using UiResx = ResourceServiceLib.Properties.Resources;

namespace MelraRel
{
    public class SendMailLogViewModel : System.ComponentModel.INotifyPropertyChanged, System.IDisposable
    {
        //-------------------------
        private PropertyChangedEventHandler connectChangeHandler;

        //-------------------------
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SendMailLogViewModel()
        {
            ResourceService.Current.PropertyChanged += this.OnLanguageChanged;

            connectChangeHandler = new PropertyChangedEventHandler(ConnectChangeHandler);
            NotifyPropertyUtil.Instance.Regist(connectChangeHandler);
        }

        //-------------------------
        public event PropertyChangedEventHandler PropertyChanged;

        //-------------------------
        public ObservableCollection<SendMailLogData> LogList { get; private set; }

        //-------------------------
        public void DoReceiveMailLog()
        {
            try
            {
                var logPaths = RemoteControlMail.ReceiveMailLog();

                // A null path list is treated as failure. The thrown empty message means the
                // warning shows the reception-failure text followed by two blank lines.
                if (logPaths == null)
                {
                    throw new ApplicationException(string.Empty);
                }

                var sendMailLogDatas = new List<SendMailLogData>(logPaths.Count);
                // One parser is reused across all paths. A file is kept only if Open returns true
                // and IsValid is then true; others are skipped without a message.
                var parser = new VxMailParser();

                foreach (var path in logPaths)
                {
                    //ログ解析失敗を考慮
                    if (parser.Open(path) && parser.IsValid)
                    {
                        sendMailLogDatas.Add(new SendMailLogData()
                        {
                            Date = parser.Date,
                            Subject = parser.Subject,
                            Result = parser.Result,
                            Path = path,
                        });
                    }
                }

                // Date is a string, so rows sort by text comparison of the dates, and Subject
                // breaks ties.
                this.LogList = new ObservableCollection<SendMailLogData>(
                                                                sendMailLogDatas.OrderBy((x) => x.Date)
                                                                                .ThenBy((x) => x.Subject));

                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LogList"));
            }
            catch (Exception ex)
            {
                ClassLibrary.LoggingHelper.ErrorLog(ex);
                MessageBox.Show(UiResx.UiMaint_MailLog_Msg_ReceptionFailure + "\n\n" + ex.Message.ToString(),
                    ApplicationContext.Instance.ApplicationName,
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        //-------------------------
        public void OnLanguageChanged(object sender, PropertyChangedEventArgs e)
        {
            // Fires on any property change of ResourceService.Current. Each row raises a change
            // for all its properties, so Result is read again in the new language.
            if (this.LogList != null)
            {
                foreach (SendMailLogData logDataItem in this.LogList)
                {
                    logDataItem.RaisePropertyChanged();
                }
            }
        }

        //-------------------------
        private void ConnectChangeHandler(object sender, PropertyChangedEventArgs e)
        {
            // Acts only when "IsDisconnectEnable" changes while the status is not connected. The
            // event can arrive off the UI thread, so the clear is queued with BeginInvoke there;
            // on the UI thread it runs at once.
            if (e.PropertyName == "IsDisconnectEnable" &&
                          ApplicationContext.Instance.ConnectStatus != ApplicationContext.ConnectStatusType.connected)
            {
                if (System.Windows.Application.Current.Dispatcher.CheckAccess())
                {
                    this.LogList?.Clear();
                    this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LogList"));
                }
                else
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        this.LogList?.Clear();
                        this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("LogList"));
                    }));
                }
            }
        }

        //-------------------------
        #region IDisposable Support
        private bool disposedValue = false;

        //-------------------------
        protected virtual void Dispose(bool disposing)
        {
            // A second Dispose call does nothing, because disposedValue is already true.
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    ResourceService.Current.PropertyChanged -= this.OnLanguageChanged;

                    NotifyPropertyUtil.Instance.Clear(connectChangeHandler);
                }

                this.disposedValue = true;
            }
        }

        //-------------------------
        public void Dispose()
        {
            this.Dispose(true);
        }
        #endregion
    }
    //************************************************
}
