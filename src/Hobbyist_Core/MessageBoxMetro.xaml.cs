using System.Windows;

namespace Hobbyist_Core
{
  /// <summary>
  /// A modal message with OK or Yes/No buttons; Answer is the button pressed.
  /// </summary>
  public partial class MessageBoxMetro
  {
    public enum MessageBoxType { Ok, YesNo }

    public enum MessageBoxAnswer { Ok, Yes, No }

    public MessageBoxAnswer Answer { get; private set; }

    public MessageBoxMetro(string message, string title, MessageBoxType type)
    {
      InitializeComponent();
      Title = title;
      messageText.Text = message;
      bool yesNo = type == MessageBoxType.YesNo;
      okButton.Visibility = yesNo ? Visibility.Collapsed : Visibility.Visible;
      yesButton.Visibility = noButton.Visibility = yesNo ? Visibility.Visible : Visibility.Collapsed;
      // Closing the window without a button answers No to a question.
      Answer = yesNo ? MessageBoxAnswer.No : MessageBoxAnswer.Ok;
    }

    void ButtonClick(object sender, RoutedEventArgs e)
    {
      Answer = sender == yesButton ? MessageBoxAnswer.Yes : sender == noButton ? MessageBoxAnswer.No : MessageBoxAnswer.Ok;
      Close();
    }
  }
}
