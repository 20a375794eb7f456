/*
 * Caps a TextBox's text by encoded byte count rather than character count: setting MaxByteLength
 * hooks TextChanged, and each change then trims characters from the end until the text fits in the
 * chosen encoding, which defaults to UTF-8.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Common.Core
{
    /// <summary>
    /// 限制TextBox的文本在EncodeModel编码下不超过MaxByteLength个字节，超出部分从末尾截去
    /// </summary>
    public static class MaxByteAttachedProperty
    {
        /// <summary>
        /// Unicode selects Encoding.Unicode, which is UTF-16, so most characters cost two bytes.
        /// </summary>
        public enum Encode
        {
            UTF8,
            Unicode
        }

        public static readonly DependencyProperty MaxByteLengthProperty = DependencyProperty.RegisterAttached(
            "MaxByteLength", typeof(int), typeof(MaxByteAttachedProperty), new PropertyMetadata(0, OnMaxByteLengthChanged));

        public static readonly DependencyProperty EncodeModelProperty = DependencyProperty.RegisterAttached(
            "EncodeModel", typeof(Encode), typeof(MaxByteAttachedProperty), new PropertyMetadata(Encode.UTF8));

        public static int GetMaxByteLength(DependencyObject obj)
        {
            return (int)obj.GetValue(MaxByteLengthProperty);
        }

        public static void SetMaxByteLength(DependencyObject obj, int value)
        {
            obj.SetValue(MaxByteLengthProperty, value);
        }

        public static Encode GetEncodeModel(DependencyObject obj)
        {
            return (Encode)obj.GetValue(EncodeModelProperty);
        }

        public static void SetEncodeModel(DependencyObject obj, Encode value)
        {
            obj.SetValue(EncodeModelProperty, value);
        }

        private static void OnMaxByteLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is TextBox textBox)
            {
                // Removing before adding keeps a single handler on the TextBox even when
                // MaxByteLength is changed more than once.
                textBox.TextChanged -= TextBox_TextChanged;
                textBox.TextChanged += TextBox_TextChanged;
            }
        }

        private static void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            var textBox = (TextBox)sender;
            var encoding = GetEncodeModel(textBox) == Encode.Unicode ? Encoding.Unicode : Encoding.UTF8;
            var text = textBox.Text;
            // With a limit of 4 in UTF-8, "ab中" is 1 + 1 + 3 = 5 bytes, so the last character is
            // dropped, leaving "ab" at 2 bytes.
            while (encoding.GetByteCount(text) > GetMaxByteLength(textBox))
            {
                text = text.Substring(0, text.Length - 1);
            }
            // Assigning Text raises TextChanged again; on that pass the text already fits, so
            // nothing changes and the recursion stops.
            if (text != textBox.Text)
            {
                textBox.Text = text;
                // Assigning Text does not keep the caret where the user was typing, so it is
                // placed after the last kept character.
                textBox.CaretIndex = text.Length;
            }
        }
    }
}
