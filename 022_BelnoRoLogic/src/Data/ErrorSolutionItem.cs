using BelnoRo.Core.Plugins;
using System.Linq;

namespace BelnoRo.Logic.Data
{
	/// <summary>
	/// Defines an error and a user readable solution to fix the issue.
	/// </summary>
	[System.Serializable]
	public class ErrorSolutionItem : System.IEquatable<ErrorSolutionItem>
	{
		/// <summary>
		/// Creates an empty instance of <see cref="ErrorSolutionItem"/>.
		/// </summary>
		public ErrorSolutionItem()
		{
			Solutions = new string[0];
		}

		/// <summary>
		/// Creates a new instance of <see cref="ErrorSolutionItem"/>.
		/// </summary>
		/// <param name="error"></param>
		/// <param name="solutions"></param>
		public ErrorSolutionItem(string error, params string[] solutions)
		{
			Error = error;
			// An explicit null array becomes empty, so Solutions is never null from the
			// constructors.
			Solutions = solutions ?? new string[0];
		}

		/// <summary>
		/// Readable error description
		/// </summary>
		public string Error { get; }

		/// <summary>
		/// List of possible solutions
		/// </summary>
		public string[] Solutions { get; }

		public override bool Equals(object obj)
		{
			return Equals(obj as ErrorSolutionItem);
		}

		public bool Equals(ErrorSolutionItem other)
		{
			return other != null && other.Error == Error
		        && other.Solutions.Length == Solutions.Length
		        && other.Solutions.Where((s, i) => Solutions[i] == s).Count() == Solutions.Length;
		}

		public override int GetHashCode()
		{
			if (Error == null || Solutions == null)
				return 0;

			// XOR of solution hashes ignores order and cancels pairs of equal strings. This is
			// looser than Equals, which is allowed for a hash. A null solution string throws.
			return Error.GetHashCode()
			       ^ Solutions.Select(s => s.GetHashCode()).Aggregate(0, (work, next) => (work ^ next));
		}
	}
}
