/*
 * Serializable user settings whose user type defaults to "admin".
 */
using System;

namespace DalteVo.Firmware.LibFiles.WebData.Data.User
{
	[Serializable]
	public class UserParameters
	{
		public string UserType { get; set; } = "admin";
	}
}
