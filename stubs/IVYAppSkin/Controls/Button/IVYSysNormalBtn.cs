// Stand-in for IVYAppSkin's skinned buttons (outside skin library): plain WPF Buttons.
using System.Windows;

namespace IVYAppSkin.Controls.Button
{
    /// <summary>
    /// Skinned normal button; Text is shown as the content when no content is set.
    /// </summary>
    public class IVYSysNormalBtn : System.Windows.Controls.Button
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(IVYSysNormalBtn), new PropertyMetadata(null, HandleTextChanged));

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void HandleTextChanged(DependencyObject objSender, DependencyPropertyChangedEventArgs e)
        {
            IVYSysNormalBtn objBtn = objSender as IVYSysNormalBtn;
            if (objBtn != null && (objBtn.Content == null || objBtn.Content is string))
            {
                objBtn.Content = e.NewValue;
            }
        }
    }

    /// <summary>
    /// Skinned close button of a pop-up window.
    /// </summary>
    public class IVYSysCloseBtn : System.Windows.Controls.Button
    {
    }

    /// <summary>
    /// Skinned maximize button of a pop-up window.
    /// </summary>
    public class IVYSysMaxBtn : System.Windows.Controls.Button
    {
    }
}
