/*
 * Collects a password into the static Password field, starting from a placeholder mask.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using MahApps.Metro.Controls;

namespace VLC_Setup_Helper
{
  public partial class PasswordDialog
  {
    public static string Password;
    const string PasswordMask = "************";

    public PasswordDialog()
    {
      InitializeComponent();

      passwordEdit.Focus();
      // The mask is selected, so the first keystroke replaces it.
      passwordEdit.Password = PasswordMask;
      passwordEdit.SelectAll();
    }

    void WindowLoaded(object sender, RoutedEventArgs e)
    {
      var source = PresentationSource.FromVisual(this) as HwndSource;
      if (source != null && source.CompositionTarget != null)
      {
        // This window is forced to render in software.
        source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
      }
    }

    /// <summary>
    /// The dialog closes only on a new, non-empty entry. If the mask is untouched or the box is
    /// empty, the dialog stays open and Password is unchanged.
    /// </summary>
    void SetPasswordButtonClick(object sender, RoutedEventArgs e)
    {
      if (passwordEdit.Password.Equals(PasswordMask))
      {
        return;
      }

      if (passwordEdit.Password.Length > 0)
      {
        Password = passwordEdit.Password;
      }
      else
      {
        return;
      }

      Close();
    }
  }
}
