/*
 * Tracks the pooled lifetime of an object with a usage count and validity flags. The count sits at
 * -1 while the object is deleted. IntNew or Added lifts it to 0, marks the object valid and takes
 * the first reference, ending at 1. Release hands the object to ObjectPool.Delete once the count
 * falls to 0, and IntDelete then expects to bring it back to -1 and clears validity. Subclasses
 * reset their state in New and Delete and guard their members with Validate.
 */
using System;
using BelnoRo.Core.Atomics;

namespace BelnoRo.Core.Data
{
	public abstract class APoolable : IPoolable
	{
		#region Atomic Types
		private readonly AtomicBool _valid = new AtomicBool();
		private readonly AtomicBool _firstValidate = new AtomicBool(true);
		private readonly AtomicBool _serialized = new AtomicBool();
		/// <summary>
		/// -1 means the object is not handed out; each live reference adds one.
		/// </summary>
		private readonly AtomicInt _usageCount = new AtomicInt(-1);
		#endregion

		public abstract void New();

		public abstract void Delete();

		public bool Serialized
		{
			get { return true; }
			set
			{
				_serialized.Set(value);
				_firstValidate.Set(false);
			}
		}

		public void Take()
		{
			if (_usageCount.Increment() <= 0)
			{
				throw new InvalidOperationException("Should not be able to take if reference count <= 0");
			}
			Validate();
		}

		public void Release()
		{
			Validate();
			if (_usageCount.Decrement() <= 0)
			{
				ObjectPool.Delete(this);
			}
		}

		protected void Validate(bool validMustHaveValue = true)
		{
			if ((bool)_firstValidate)
			{
				_firstValidate.Set(false);
				if (validMustHaveValue)
				{
					/* if the object is valid on the first check, than let's just set it manually to Serialized = true. */
					this._serialized.Set(true);
				}
			}
			// Passes when validity matches what the caller expects or the object is marked
			// serialized. For example, New calls Validate(false) while the object is still
			// invalid, and getters call Validate() only after IntNew has set it valid.
			if (!((bool)_valid == validMustHaveValue || (bool)_serialized))
			{
				ThrowValidateFail(validMustHaveValue);
			}
		}

		private void ThrowValidateFail(bool validMustHaveValue)
		{
			throw new InvalidOperationException(validMustHaveValue
				? $"You can't use the item of type: {this.GetType()} without calling the memory pool, or the object has already been returned to the memory pool."
				: "This operation can't be done when the object has already been created by the ObjectPool");
		}

		public void Added()
		{
			// A serialized object is accepted even when its count does not land on 0.
			if (_usageCount.Increment() == 0 || (bool)_serialized)
			{
				_serialized.Set(false);
				_valid.Set(true);
				Take();
			}
			else
			{
				// For debug purposes, we do want to leave this here!
				throw new InvalidOperationException(Utils.Format("You can't add the item of type: {0} to it's memory pool twice.", this.GetType()));
			}
		}

		internal void IntNew()
		{
			if (_usageCount.Increment() != 0)
			{
				throw new InvalidOperationException("IntNew() called while object was not deleted");
			}
			this.New();
			this._valid.Set(true);
			this.Take();
		}

		internal void IntDelete()
		{
			int refCount = _usageCount.Decrement();
			if (refCount != -1)
			{
				throw new InvalidOperationException("IntDelete() called while references are still open");
			}
			_valid.Set(false);
			Delete();
		}
	}
}
