/*
 * Combines the per-kind source lists into one list. The constructor builds the merged list and
 * then refreshes each item class's static type-name table. The list starts with the EV items and
 * then appends chime, audio input, PM audio input, RM, network audio and system-combine items, in
 * that order, which fixes their display order.
 */
using System.Windows;

namespace MelraRel.UtilPage.BroadcastSetting
{
    class BroadcastDataSourceAll : BroadcastDataSource
    {
        override public Visibility IsConnectVisible => Visibility.Visible;

        public BroadcastDataSourceAll()
        {
            reconstructSourceList();
            RefreshTypeInfo();
        }

        protected override void reconstructSourceList()
        {
            // The EV collection returned here becomes sourceList_ itself, so the later kinds are
            // appended to it rather than copied into a new collection.
            sourceList_ = BroadcastDataSourceEv.createSourceList();

            foreach (BroadcastData l in BroadcastDataSourceChime.createSourceList())
            {
                sourceList_.Add(l);
            }
            foreach (BroadcastData l in BroadcastDataSourceAudioIn.createSourceList())
            {
                sourceList_.Add(l);
            }
            foreach (BroadcastData l in BroadcastDataSourcePmAudioIn.createSourceList())
            {
                sourceList_.Add(l);
            }
            foreach (BroadcastData l in BroadcastDataSourceRm.createSourceList())
            {
                sourceList_.Add(l);
            }
            foreach (BroadcastData l in BroadcastDataSourceSoundNw.createSourceList())
            {
                sourceList_.Add(l);
            }
            foreach (BroadcastData l in BroadcastDataSourceSystemCombine.createSourceList())
            {
                sourceList_.Add(l);
            }
        }

        protected override void reconstructTypeInfo()
        {
            RefreshTypeInfo();
        }

        /// <summary>
        /// Static, so the tables can be refreshed without a source instance. Each call replaces one
        /// item class's shared dictionary. Items already created see the new text, because TypeInfo
        /// reads the field on each access.
        /// </summary>
        public static void RefreshTypeInfo()
        {
            BroadcastDataSourceEv.BroadcastDataEv.reconstructTypeInfo();
            BroadcastDataSourceChime.BroadcastDataChime.reconstructTypeInfo();
            BroadcastDataSourceAudioIn.BroadcastDataAudioIn.reconstructTypeInfo();
            BroadcastDataSourcePmAudioIn.BroadcastDataPmAudioIn.reconstructTypeInfo();
            BroadcastDataSourceRm.BroadcastDataRm.reconstructTypeInfo();
            BroadcastDataSourceSoundNw.BroadcastDataSoundNw.reconstructTypeInfo();
            BroadcastDataSourceSystemCombine.BroadcastDataSystemCombine.reconstructTypeInfo();
        }
    };
}
