/*
 * Shows a check result in a TextBlock. When Status is true it sets the first color and the error
 * text, and when false the second color and the success text. OnAttached applies the value present
 * at attachment, and OnPropertyChanged applies each later change of Status.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Xaml.Behaviors;

namespace Plugin.ObneDex.App.Wpf.Helpers
{
    public class DiagnosticTextBehavior : Behavior<TextBlock>
    {
        /// <summary>
        /// The default is false, so a behavior whose Status is never set shows success.
        /// </summary>
        public static readonly DependencyProperty StatusProperty =
            DependencyProperty.Register(nameof(Status), typeof(bool), typeof(DiagnosticTextBehavior),
                new PropertyMetadata(false));

        public bool Status
        {
            get => (bool)GetValue(StatusProperty);
            set => SetValue(StatusProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            // A binding can set Status before attachment, when OnPropertyChanged skips the update,
            // so the current value is applied here.
            if (Status)
            {
                // BrushConverter parses the hex color string into a new Brush on each call.
                AssociatedObject.Foreground = (Brush)new BrushConverter().ConvertFromString("#DD4D4A");
                AssociatedObject.Text = "Ошибка";
            }
            else
            {
                AssociatedObject.Foreground = (Brush)new BrushConverter().ConvertFromString("#70B96C");
                AssociatedObject.Text = "Успешно";
            }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // AssociatedObject is null until the behavior is attached, and changes to any property
            // other than Status are ignored.
            if (AssociatedObject != null && e.Property == StatusProperty)
                if ((bool)e.NewValue)
                {
                    AssociatedObject.Foreground = (Brush)new BrushConverter().ConvertFromString("#DD4D4A");
                    AssociatedObject.Text = "Ошибка";
                }
                else
                {
                    AssociatedObject.Foreground = (Brush)new BrushConverter().ConvertFromString("#70B96C");
                    AssociatedObject.Text = "Успешно";
                }
        }
    }
}
