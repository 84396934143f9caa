using System;
using System.Security.Cryptography;
using System.Text;

namespace Framework.SysBlackNet
{
	/// <summary>
	/// 解密配置文件中加密的密码：AES-128-CBC，PKCS7填充，Base64文本。
	/// </summary>
	public class SysBlack
	{
		private static readonly byte[] Key = Encoding.ASCII.GetBytes("FrameworkSysBlk1");
		private static readonly byte[] IV = Encoding.ASCII.GetBytes("FrameworkInitVec");

		public static string Decrypt(string cipherText)
		{
			using (Aes aes = Aes.Create())
			{
				aes.Key = Key;
				return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(cipherText), IV, PaddingMode.PKCS7));
			}
		}
	}
}
