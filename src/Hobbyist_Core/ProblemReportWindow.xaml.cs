/*
 * Turns the typed description into a mailto link, opens it through the shell, then closes the
 * window.
 */
using System.Windows;

namespace Hobbyist_Core
{
  public partial class ProblemReportWindow
  {
    public ProblemReportWindow()
    {
      InitializeComponent();
    }

    void ButtonSendClick(object sender, RoutedEventArgs e)
    {
      BrowserHelper.OpenURL(ProblemReportContents.Instance.MailToLink(descriptionBox.Text));
      Close();
    }
  }
}
