using System;
using System.Windows;

namespace Hobbyist_Core
{
  /// <summary>
  /// Shows a MessageBoxMetro over its owner, on the owner's UI thread, and keeps the answer.
  /// </summary>
  public class MetroMessageBoxDispatcher
  {
    public static readonly MetroMessageBoxDispatcher Instance = new MetroMessageBoxDispatcher();

    public MessageBoxMetro.MessageBoxAnswer Answer { get; private set; }

    public void Show(string message, string title, MessageBoxMetro.MessageBoxType type, Window owner)
    {
      owner.Dispatcher.Invoke(new Action(() =>
      {
        var box = new MessageBoxMetro(message, title, type) { Owner = owner };
        box.ShowDialog();
        Answer = box.Answer;
      }));
    }
  }
}
