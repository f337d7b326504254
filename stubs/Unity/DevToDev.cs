// Stand-in for the DevToDev analytics service: says that analytics started.
namespace DevToDev
{
	public static class Analytics
	{
		public static void Initialize (string appKey, string secretKey) => System.Console.WriteLine ("DevToDev analytics started with app key " + appKey);
	}
}
