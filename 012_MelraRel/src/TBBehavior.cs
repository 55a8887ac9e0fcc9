/*
 * Attached properties that make a WPF TextBox filter and correct its own input, plus one that
 * makes Return move focus. Setting InputType to Ascii or Numeric hooks keystroke, paste and
 * focus-loss handlers. These handlers reject text that fails the type's pattern, and on focus loss
 * Validate replaces empty or out-of-range text using DefaultValue, MinValue and MaxValue, then
 * pushes a changed value to the binding source. Changing MinValue or MaxValue reruns Validate at
 * once. TipsNeed hides the tooltip while the box is empty, and EnterTab on any UIElement turns
 * Return into focus navigation.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace MelraRel
{
	/// <summary>
	/// Settings live as attached properties on each TextBox and are read back when an event fires,
	/// so one set of static handlers serves every box.
	/// </summary>
	public static class TBBehavior
    {
		#region InputType

		public static readonly DependencyProperty InputTypeProperty =
			DependencyProperty.RegisterAttached("InputType", typeof(TBInputType), typeof(TBBehavior),
				new UIPropertyMetadata(TBInputType.Any, InputTypeChanged));

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static TBInputType GetInputType(DependencyObject obj)
		{
			return (TBInputType)obj.GetValue(InputTypeProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static void SetInputType(DependencyObject obj, TBInputType value)
		{
			obj.SetValue(InputTypeProperty, value);
		}

		#endregion InputType

		#region DefaultValue

		/// <summary>
		/// Registered without metadata, so it has no change callback and defaults to null. When it
		/// is null, Validate falls back to the minimum for numeric boxes and to an empty string
		/// otherwise.
		/// </summary>
		public static readonly DependencyProperty DefaultValueProperty =
			DependencyProperty.RegisterAttached("DefaultValue", typeof(Object), typeof(TBBehavior));

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static Object GetDefaultValue(DependencyObject obj)
		{
			return obj.GetValue(DefaultValueProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static void SetDefaultValue(DependencyObject obj, Object value)
		{
			obj.SetValue(DefaultValueProperty, value);
		}

		#endregion DefaultValue

		#region MinValue

		/// <summary>
		/// Typed as Object so markup can supply a string or any number; the getter converts the
		/// value through ToString.
		/// </summary>
		public static readonly DependencyProperty MinValueProperty =
			DependencyProperty.RegisterAttached("MinValue", typeof(Object), typeof(TBBehavior),
				new UIPropertyMetadata(Int64.MinValue, MinMaxValueChanged));

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static Int64 GetMinValue(DependencyObject obj)
		{
			// A value whose text is not a valid Int64 reads as Int64.MinValue, which leaves the
			// lower bound open.
			if (!Int64.TryParse(obj.GetValue(MinValueProperty).ToString(), out Int64 value))
			{
				return Int64.MinValue;
			}
			return value;
		}

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static void SetMinValue(DependencyObject obj, Object value)
		{
			obj.SetValue(MinValueProperty, value);
		}

		#endregion MinValue

		#region MaxValue

		public static readonly DependencyProperty MaxValueProperty =
			DependencyProperty.RegisterAttached("MaxValue", typeof(Object), typeof(TBBehavior),
				new UIPropertyMetadata(Int64.MaxValue, MinMaxValueChanged));

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static Int64 GetMaxValue(DependencyObject obj)
		{
			if (!Int64.TryParse(obj.GetValue(MaxValueProperty).ToString(), out Int64 value))
			{
				return Int64.MaxValue;
			}
			return value;
		}

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static void SetMaxValue(DependencyObject obj, Object value)
		{
			obj.SetValue(MaxValueProperty, value);
		}

		#endregion MaxValue

		#region TipsNeed

		public static readonly DependencyProperty TipsNeedProperty =
			DependencyProperty.RegisterAttached("TipsNeed", typeof(Boolean), typeof(TBBehavior),
				new UIPropertyMetadata(false, TipsNeedChanged));

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static Boolean GetTipsNeed(DependencyObject obj)
		{
			return (Boolean)obj.GetValue(TipsNeedProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(TextBox))]
		public static void SetTipsNeed(DependencyObject obj, Boolean value)
		{
			obj.SetValue(TipsNeedProperty, value);
		}

		/// <summary>
		/// Adds or removes OnToolTipOpening when TipsNeed changes, and ignores elements that are
		/// not TextBoxes.
		/// </summary>
		private static void TipsNeedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is TextBox textBox))
			{
				return;
			}

			if ((Boolean)e.NewValue)
			{
				textBox.ToolTipOpening += OnToolTipOpening;
			}
			else
			{
				textBox.ToolTipOpening -= OnToolTipOpening;
			}
		}

		#endregion TipsNeed

		#region InputTypeChanged

		/// <summary>
		/// Matches text whose characters all lie between U+0001 and U+007F; the empty string also
		/// matches.
		/// </summary>
		private static readonly Regex FormatAscii = new Regex("^[\u0001-\u007F]*$");

        /// <summary>
        /// Digits only, so a minus sign or decimal point typed into a Numeric box is rejected.
        /// </summary>
        private static readonly Regex FormatNumeric = new Regex("^([0-9])*$");

		private static void InputTypeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is TextBox textBox))
			{
				return;
			}

			// Detaching first keeps the handlers from being attached twice when the type is set
			// again. For any type other than Ascii or Numeric, they stay detached.
			textBox.PreviewTextInput -= OnPreviewTextInput;
			textBox.LostKeyboardFocus -= OnLostKeyboardFocus;
			DataObject.RemovePastingHandler(textBox, OnTextBoxPasting);

			var type = (TBInputType)e.NewValue;
			switch (type)
			{
				case TBInputType.Ascii:
				case TBInputType.Numeric:
					InputMethod.SetIsInputMethodEnabled(textBox, false);
					textBox.PreviewTextInput += OnPreviewTextInput;
					textBox.LostKeyboardFocus += OnLostKeyboardFocus;
					DataObject.AddPastingHandler(textBox, OnTextBoxPasting);
					{   // 切り取り・コピー・貼り付けのみのコンテキストメニューを割り当てる
						// Replaces the box's context menu with one holding only the three
						// clipboard commands, and each change to Ascii or Numeric builds a new
						// menu.
						var ContextMenu = new System.Windows.Controls.ContextMenu();
						ContextMenu.Items.Add(ApplicationCommands.Cut);
						ContextMenu.Items.Add(ApplicationCommands.Copy);
						ContextMenu.Items.Add(ApplicationCommands.Paste);
						textBox.ContextMenu = ContextMenu;
					}
					break;
			}
        }

        #endregion InputTypeChanged

		#region MinMaxValueChanged

		private static void MinMaxValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is TextBox textBox))
			{
				return;
			}

			// The source is pushed only when Validate rewrote the text. For example, lowering
			// MaxValue to 50 while "80" is shown sets "50" and updates the source.
			if (Validate(textBox))
			{
				BindingExpression bind = textBox.GetBindingExpression(TextBox.TextProperty);
				if (bind != null)
				{
					bind.UpdateSource();
				}
			}
		}

		#endregion MinMaxValueChanged

		#region Event

		/// <summary>
		/// テキストが入力される前に呼び出されます。
		/// </summary>
		/// <param name="sender">送信元オブジェクト</param>
		/// <param name="e">テキスト入力イベント情報</param>
		private static void OnPreviewTextInput(Object sender, TextCompositionEventArgs e)
		{
			// Marking the event handled discards the typed text. Only the newly typed fragment is
			// checked, not the full text that would result.
			e.Handled = !IsMatch(sender as TextBox, e.Text);
		}

		/// <summary>
		/// ボックスにペーストする際に呼び出されます。
		/// </summary>
		/// <param name="sender">送信元オブジェクト</param>
		/// <param name="e">データオブジェクトイベント情報</param>
		private static void OnTextBoxPasting(Object sender, DataObjectPastingEventArgs e)
		{
			// Clipboard data that is not available as a string yields null, which IsMatch rejects,
			// so such pastes are cancelled.
			if (!IsMatch(sender as TextBox, e.DataObject.GetData(typeof(String)) as String))
			{
				e.CancelCommand();
				e.Handled = true;
			}
		}

		/// <summary>
		/// フォーカスが失われた時に入力値をチェックする
		/// </summary>
		/// <param name="sender">送信元オブジェクト</param>
		/// <param name="e">キーボードフォーカスイベント情報</param>
		private static void OnLostKeyboardFocus(Object sender, KeyboardFocusChangedEventArgs e)
		{
			if (!(sender is TextBox textBox))
			{
				return;
			}

			// Bindings that update on every change skip clamping here. A text box with no
			// binding goes on to clamping.
			if (textBox.GetBindingExpression(TextBox.TextProperty)?.ParentBinding.UpdateSourceTrigger == UpdateSourceTrigger.PropertyChanged)
			{
				return;
			}

			// CanUndo also forces an update, so text the user edited reaches the source even when
			// Validate left it unchanged.
			if (Validate(textBox) || textBox.CanUndo)
			{
				BindingExpression bind = textBox.GetBindingExpression(TextBox.TextProperty);
				if (bind != null)
				{
					bind.UpdateSource();
				}
			}
		}

		/// <summary>
		/// Tipsが表示される時に入力値が空の場合は表示しない
		/// </summary>
		/// <param name="sender">送信元オブジェクト</param>
		/// <param name="e">Toolチップ イベント情報</param>
		private static void OnToolTipOpening(Object sender, ToolTipEventArgs e)
		{
			if (!(sender is TextBox textBox))
			{
				return;
			}

			if (String.IsNullOrEmpty(textBox.Text))
			{
				e.Handled = true;
			}
		}

		#endregion Event

		#region Method

		/// <summary>
		/// 入力している値が、正規表現に一致するか判定する
		/// </summary>
		/// <param name="tb">テキストボックス</param>
		/// <param name="text">入力値</param>
		/// <returns>一致：True/不一致：False</returns>
		private static Boolean IsMatch(TextBox tb, String text)
		{
			// A missing box or missing text counts as a mismatch, and this is what makes
			// non-string pastes fail.
			if ((tb == null) || (text == null))
			{
				return false;
			}

			// Empty text always passes, as does text in boxes whose type is neither Ascii nor
			// Numeric.
			if (text != String.Empty)
			{
				switch (GetInputType(tb))
				{
					case TBInputType.Ascii:
						return FormatAscii.IsMatch(text);

					case TBInputType.Numeric:
						return FormatNumeric.IsMatch(text);

				}
			}
			return true;
		}

		/// <summary>
		/// 入力値が空の場合や範囲外の際に入力値を決められた値に変換します 
		/// </summary>
		/// <param name="tb">テキストボックス</param>
		/// <returns>
		/// 変更あり：True 
		/// 変更なし：False
		/// </returns>
		private static Boolean Validate(TextBox tb)
		{
			// The text before correction is kept so the return value can report whether anything
			// was rewritten.
			var before = tb.Text;
			TBInputType type = GetInputType(tb);
			switch (type)
			{
				case TBInputType.Numeric:
				{
					var min = GetMinValue(tb);
					if (String.IsNullOrEmpty(tb.Text)
						|| !Int64.TryParse(tb.Text, out Int64 val))
					{
						// Empty or unparsable text becomes DefaultValue as text, or the minimum
						// when DefaultValue is null. For example, with MinValue 1 and no default,
						// an empty box becomes "1".
						tb.Text = GetDefaultValue(tb)?.ToString() ?? min.ToString();
					}
					else
					{
						// Clamps into the range from min to max and reformats the number. With
						// MinValue 1 and MaxValue 99, "150" becomes "99", and "007" becomes "7"
						// because the formatted number differs from the text.
						var num = Math.Max(Math.Min(val, GetMaxValue(tb)), min).ToString();
						if (num != tb.Text)
						{
							tb.Text = num;
						}
					}
				}
				break;

				default:
				{
					if (String.IsNullOrEmpty(tb.Text))
					{
						tb.Text = GetDefaultValue(tb)?.ToString() ?? String.Empty;
					}
				}
				break;
			}
			// True when the text changed, which callers use to decide whether to update the
			// binding source.
			return (before != tb.Text);
		}

		#endregion Method

	}

	public static class UIElementBehavior
    {
		#region EnterTab

		/// <summary>
		/// Setting it to true subscribes OnKeyDown to KeyDown, and setting it to false unsubscribes
		/// it.
		/// </summary>
		public static readonly DependencyProperty EnterTabProperty =
			DependencyProperty.RegisterAttached("EnterTab", typeof(Boolean), typeof(UIElementBehavior),
				new UIPropertyMetadata(false, EnterTabChanged));

		[AttachedPropertyBrowsableForType(typeof(UIElement))]
		public static Boolean GetEnterTab(DependencyObject obj)
		{
			return (Boolean)obj.GetValue(EnterTabProperty);
		}

		[AttachedPropertyBrowsableForType(typeof(UIElement))]
		public static void SetEnterTab(DependencyObject obj, Boolean value)
		{
			obj.SetValue(EnterTabProperty, value);
		}

		private static void EnterTabChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
		{
			if (!(sender is UIElement ui))
			{
				return;
			}

			if ((Boolean)e.NewValue)
			{
				ui.KeyDown += OnKeyDown;
			}
			else
			{
				ui.KeyDown -= OnKeyDown;
			}
		}

		/// <summary>
		/// キー入力のイベントハンドラ
		/// </summary>
		/// <param name="sender">送信元オブジェクト</param>
		/// <param name="e">入力されたキーイベント情報</param>
		private static void OnKeyDown(Object sender, KeyEventArgs e)
		{
			if (e.Key != Key.Return)
			{
				return;
			}

			// Return is marked handled before the sender check, so listeners later in the event
			// route see it as already handled.
			e.Handled = true;

			UIElement element = sender as UIElement;
			if (element == null)
			{
				return;
			}

			// Shift 押下時は前の、それ以外は次のエレメントにフォーカスを移動
			var direction = (Keyboard.Modifiers == ModifierKeys.Shift)
				? FocusNavigationDirection.Previous
				: FocusNavigationDirection.Next;
			// Modifiers must equal Shift exactly. Shift+Return therefore moves focus back, while
			// Ctrl+Shift+Return moves it forward.
			element.MoveFocus(new TraversalRequest(direction));
		}

		#endregion EnterTab
	}
}
