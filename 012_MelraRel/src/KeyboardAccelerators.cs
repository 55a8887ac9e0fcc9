/*
 * Binds each keyboard shortcut in the static keyInfo_ table to a WPF element as a routed command,
 * through one lazily created shared instance. When a bound gesture fires, the Accelerators event
 * is raised with the sender and the matching KeyInfo, and handlers can call KeyInfo.Is to test
 * which Kind was pressed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Log;

namespace MelraRel
{
    public class KeyboardAccelerators
    {
        public enum Kind : int
        {
            CtrlShift_A
        }

        public class KeyInfo
        {
            public Key key_;
            public ModifierKeys modifier_;

            public KeyInfo(Key key, ModifierKeys modifier)
            {
                key_ = key;
                modifier_ = modifier;
            }

            /// <summary>
            /// Compares key and modifiers with the table entry for kind, so any KeyInfo with the
            /// same values matches; a kind missing from the table gives false.
            /// </summary>
            public bool Is(Kind kind)
            {
                KeyInfo info;
                return keyInfo_.TryGetValue(kind, out info) &&
                       info.key_ == key_ &&
                       info.modifier_ == modifier_;
            }
        }

        /// <summary>
        /// Holds a single entry, Ctrl+Shift+A.
        /// </summary>
        private static readonly ReadOnlyDictionary<Kind, KeyInfo> keyInfo_ =
            new ReadOnlyDictionary<Kind, KeyInfo>(new Dictionary<Kind, KeyInfo>()
            {
                { Kind.CtrlShift_A, new KeyInfo(Key.A, ModifierKeys.Control | ModifierKeys.Shift) },
            });

        protected static KeyboardAccelerators instance_ = null;
        public static KeyboardAccelerators Instance
        {
            get
            {
                if (instance_ == null)
                {
                    instance_ = new KeyboardAccelerators();
                }
                return instance_;
            }
        }

        public event Action<object, KeyInfo> Accelerators;

        /// <summary>
        /// Each call adds a new set of bindings, so binding the same element twice adds duplicates.
        /// </summary>
        public void Binding(UIElement target)
        {
            try
            {
                foreach (var info in keyInfo_.Values)
                {
                    // A separate command per entry ties each key gesture to its own
                    // CommandBinding, which lets the handler know which KeyInfo fired.
                    var command = new RoutedCommand();
                    target.CommandBindings.Add(new CommandBinding(command,
                        (x, y) =>
                        {
                            Fire(x, info);
                        }));
                    target.InputBindings.Add(new KeyBinding(command, info.key_, info.modifier_));
                }
            }
            catch(Exception e)
            {
                // Exceptions are logged and swallowed; bindings added before the failure remain on
                // the element.
                OperationLog.Write(e.ToString());
            }
        }

        protected void Fire(object sender, KeyInfo keys)
        {
            Accelerators?.Invoke(sender, keys);
        }
    }
}
