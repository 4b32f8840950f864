// Stand-in for the game's native device plug-in: GHPlugin gives the device's advertising id, made up here, stable for this machine and user (a hash of their names).
using System;
using System.Security.Cryptography;
using System.Text;

public static class GHPlugin
{
	private static string advertisingID;

	/// <summary>
	/// The same id on every call and every run on this machine for this user, in the device's
	/// form: upper-case hex groups joined by dashes.
	/// </summary>
	public static string GetAdvertisingID()
	{
		if (advertisingID == null)
		{
			byte[] hash;
			using (MD5 md5 = MD5.Create())
			{
				hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
			}
			advertisingID = new Guid(hash).ToString().ToUpper();
		}
		return advertisingID;
	}
}
