// Stand-in for the MahApps.Metro package, which the NuGet registry here does not serve: only the
// window class the program's XAML uses, as a plain WPF window without the Metro styling.
using System.Windows;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://metro.mahapps.com/winfx/xaml/controls", "MahApps.Metro.Controls")]

namespace MahApps.Metro.Controls
{
  public class MetroWindow : Window
  {
  }
}
