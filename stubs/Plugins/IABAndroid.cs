// Stand-in for the Android in-app billing plugin: keeps the public key; every purchase goes unpaid and
// is answered at once with IABAndroidManager.purchaseFailedEvent(productId).
public static class IABAndroid
{
	public static string PublicKey { get; private set; }

	public static void init(string publicKey)
	{
		PublicKey = publicKey;
	}

	public static void purchaseProduct(string productId)
	{
		if (IABAndroidManager.purchaseFailedEvent != null)
			IABAndroidManager.purchaseFailedEvent(productId);
	}
}
