/*
 * Menu item that also knows its place in a grid of items, so a popup can lay out its entries in
 * columns.
 */
using System;

namespace ClassLibrary
{
    public class PopupMenuItemViewModel : MenuItemViewModel
    {
        /// <summary>
        /// The header, resource flag and command pass to the base item, with true as its last
        /// argument; the turn values only set two properties here.
        /// </summary>
        public PopupMenuItemViewModel(int nIndex, string header, bool resourceId, System.Windows.Input.ICommand Cmd, int nTurnCount, int nTurnOsset = 0)
            : base(nIndex, header, resourceId, Cmd, true)
        {
            try
            {
                TurnCount = nTurnCount;
                TurnOffset = nTurnOsset;
            }
            catch (Exception e)
            {
                LoggingHelper.ErrorLog(e);
                throw e;
            }
        }

        public PopupMenuItemViewModel(int nIndex, string header, System.Windows.Input.ICommand Cmd, int nTurnCount, int nTurnOsset = 0)
            : this(nIndex, header, false, Cmd, nTurnCount, nTurnOsset)
        {
        }

        public int TurnCount { get; private set; }
        public int TurnOffset { get; private set; }
        /// <summary>
        /// Col and Row count from TurnOffset and wrap every TurnCount items. For Index 7,
        /// TurnOffset 1 and TurnCount 3: Col = 6/3 = 2 and Row = 6%3 = 0. A TurnCount of 0 makes
        /// both getters throw DivideByZeroException.
        /// </summary>
        public int Col { get { return (Index - TurnOffset) / TurnCount; } }
        public int Row { get { return (Index - TurnOffset) % TurnCount; } }
    }
}
