using System;

namespace VLC_Setup_Helper_Core
{
  /// <summary>
  /// The passcode a device pairs with, and whether pairing goes on.
  /// </summary>
  public class Pairing
  {
    public static readonly Pairing Instance = new Pairing();
    static readonly Random Random = new Random();

    public string PassCode { get; private set; }
    public volatile bool runPairing;

    /// <summary>
    /// Starts a pairing with a new random four-digit passcode.
    /// </summary>
    public void Initialize()
    {
      PassCode = Random.Next(10000).ToString("0000");
      runPairing = true;
    }
  }
}
