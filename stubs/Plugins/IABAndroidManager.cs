// Stand-in for the Android in-app billing plugin's event hub: billing never reports itself supported
// (billingSupportedEvent is never raised here) and no purchase succeeds. The fields are plain delegates
// so a test can raise them by code.
using System;

public static class IABAndroidManager
{
	public static Action<bool> billingSupportedEvent;
	public static Action<string> purchaseSucceededEvent;
	public static Action<string> purchaseFailedEvent;
}
