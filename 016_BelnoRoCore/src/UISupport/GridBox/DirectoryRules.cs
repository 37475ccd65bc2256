using System;

namespace BelnoRo.Core.UISupport.GridBox
{
	/// <summary>
	/// Revision of the BindToListViewLib (v1.3.1) for Visual studio 2017.
	/// </summary>
	[Flags]
	public enum DirectoryRules
	{
		Readable = 1 << 0,

		Writable = 1 << 1,

		Exists = 1 << 2,

		Create = 1 << 3,

		AllowEmpty = 1 << 4,

		ReadWrite = Readable | Writable,

		/// <summary>
		/// NewOrExists equals ReadWrite. It sets neither Exists nor Create.
		/// </summary>
		NewOrExists = ReadWrite,

		/// <summary>
		/// Adds AllowEmpty so an empty path is accepted.
		/// </summary>
		NewExistsOrNone = ReadWrite | AllowEmpty
	}
}
