/*
 * Holds one X/Y point of a curve, scaled by a description that supplies multipliers, unit names
 * and which coordinate the application must fill in. Points come from the pool in two ways.
 * CreateFromOrigin attaches the description and leaves X as NaN for the application. A database
 * row holds the stored integers and only a description ID until ApplyDescription divides them back
 * into real values. DatabaseXValue and DatabaseYValue reverse that by rounding to three decimals
 * and multiplying, and GetDatabaseValues writes those integers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data.Dynamics
{
	public class DynamicData : APoolable, IDynamicData, IDatabaseObject<IDynamicData>
	{
		#region SQL

		private const string _TableName = "DynamicDataCurves";
		private const int _TableVersion = 1;
		private const string FieldID = "ItemID";
		private const string FieldDynamicID = "DynamicDataID";
		private const string FieldYValue = "YValue";
		private const string FieldXValue = "XValue";

		#endregion

		/// <summary>
		/// NaN marks a coordinate that has not been set yet; it is tested with double.IsNaN, since
		/// NaN never compares equal.
		/// </summary>
		internal const double EmptyValue = double.NaN;
		/// <summary>
		/// Marker ID meaning the description object itself is attached; any other value is a
		/// database ID not yet resolved.
		/// </summary>
		internal const int DescriptionLockedID = -1;

		private IDynamicDataDescription _description;
		private int _descriptionID;

		private double _rawXValue;
		private double _rawYValue;

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		public DynamicData()
		{
		}

		public override void Delete()
		{
			Validate(false);
		}

		public override void New()
		{
			Validate(false);
			this._description = null;
			this._descriptionID = DescriptionLockedID;
			_rawXValue = _rawYValue = 0;
		}

		public void ApplyDescription(IDynamicDataDescription description)
		{
			Validate();
			if (this._descriptionID > 0 && this._description != null)
			{
				throw new InvalidOperationException("We may not set the description of this object twice.");
			}
			// Converts stored integers back to real values, e.g. a stored Y of 25 with a
			// YMultiplier of 10 becomes 2.5.
			this._rawXValue /= description.XMultiplier;
			this._rawYValue /= description.YMultiplier;
			this._description = description;
			this._descriptionID = DescriptionLockedID;
		}

		private void CheckDescription()
		{
			// Values are usable only once the ID is the locked marker and a description object is
			// present, so a row loaded from the database fails here until ApplyDescription runs.
			if (this._descriptionID != DescriptionLockedID || this._description == null)
			{
				throw new InvalidOperationException("This DynamicDataObject has no DynamicDataDescription applied");
			}
		}

		private void Check()
		{
			Validate();
			CheckDescription();
		}

		public double XValue
		{
			get
			{
				Check();
				return Math.Round(this._rawXValue, 3);
			}
		}

		public double YValue
		{
			get
			{
				Check();
				return Math.Round(this._rawYValue, 3);
			}
		}

		public double RawXValue
		{
			get { Check(); return this._rawXValue; }
			set
			{
				Check();
				// X is write-once: it is allowed only when the description leaves X to the
				// application and X is still NaN.
				if (!this._description.XMustBeSetByApplication)
				{
					throw new InvalidOperationException("X may not be set by the application");
				}
				else if (!double.IsNaN(this._rawXValue))
				{
					throw new InvalidOperationException("X has already been set and cannot be assigned twice");
				}
				else
				{
					this._rawXValue = value;
				}
			}
		}
		public double RawYValue
		{
			get { Check(); return this._rawYValue; }
			set { Check(); this._rawYValue = value; }
		}

		/// <inheritdoc />
		public ulong DatabaseXValue
		{
			get
			{
				Check();
				if (double.IsNaN(this._rawXValue) && this._description.XMustBeSetByApplication)
				{
					throw new InvalidOperationException("The application must still set the X value of the DynamicData object");
				}
				// Rounds to three decimals, scales and truncates to ulong, e.g. an X of 2.5 with
				// multiplier 10 gives 25.
				return (ulong)(this.XValue * this._description.XMultiplier);
			}
		}
		public ulong DatabaseYValue
		{
			get
			{
				Check();
				if (double.IsNaN(this._rawYValue) && this._description.YMustBeSetByApplication)
				{
					throw new InvalidOperationException("The application must still set the Y value of the DynamicData object");
				}
				return (ulong)(this.YValue * this._description.YMultiplier);
			}
		}
		public IDynamicDataDescription Description
		{
			get { Validate(); return this._description; }
		}

		public int DescriptionID
		{
			// Returns the database ID only before a description is applied; afterwards it reads
			// DescriptionLockedID.
			get { Validate(); return this._descriptionID; }
		}


		public static List<IDynamicData> CreateFromOriginValues(IDynamicDataDescription[] descriptions, List<IDynamicDataSource> values)
		{
			return CreateFromOriginValues(descriptions, values.ToArray());
		}

		public static List<IDynamicData> CreateFromOriginValues(IDynamicDataDescription[] description, params IDynamicDataSource[] values)
		{
			// Gives one result per description, in the same order. Each takes the value of the
			// first source whose DynamicDataID matches the description's ID, or NaN when none
			// matches.
			return description.Select(d => CreateFromOrigin(d, values.FirstOrDefault(v => v.DynamicDataID == d.ID)?.DynamicDataValue ?? EmptyValue)).Cast<IDynamicData>().ToList();
		}

		public static DynamicData CreateFromOrigin(IDynamicDataDescription description, double yValue)
		{
			// Only descriptions that leave X to the application are accepted, since the new point
			// starts with X as NaN.
			if (!description.XMustBeSetByApplication)
			{
				throw new InvalidOperationException("Y must be provided on creation of the DynamicData element");
			}
			return CreateFromOrigin(description, yValue, EmptyValue);
		}

		private static DynamicData CreateFromOrigin(IDynamicDataDescription description, double yValue, double xValue)
		{
			DynamicData obj = ObjectPool.New<DynamicData>();
			obj._description = description;
			obj._rawXValue = xValue;
			// Y is stored as a magnitude, so an origin value of -3.2 becomes 3.2.
			obj._rawYValue = Math.Abs(yValue);
			return obj;
		}

		public override string ToString()
		{
			Validate();
			return Utils.Format("{0}: {1} , {2}: {3}", this._description.XTypeNameWithUnit, XValue, this._description.YTypeNameWithUnit, YValue);
		}

		public string TableName => _TableName;

		public int TableVersion => _TableVersion;

		public IDictionary<string, ISQLDataDescription> GetTableLayout()
		{
			return new Dictionary<string, ISQLDataDescription>
			{
				{ FieldID, new SQLDataDescription(typeof(int), canBeNull: false, primaryKey: true, autoIncrement: true) },
				{ FieldDynamicID, new SQLDataDescription(typeof(int), canBeNull: false) },
				{ FieldXValue, new SQLDataDescription(typeof(int), canBeNull: false) },
				{ FieldYValue, new SQLDataDescription(typeof(int), canBeNull: false) }
			};
		}

		public IDictionary<string, object> GetDatabaseValues()
		{
			var ret = new Dictionary<string, object>
			{
				{ FieldDynamicID, this.Description.ID },
				{ FieldXValue, this.DatabaseXValue },
				{ FieldYValue, this.DatabaseYValue }
			};
			return ret;
		}

		public IDynamicData CreateFromDatabaseReader(IDataReader reader)
		{
			return CreateFromDatabaseValues(
				reader.GetInt32(reader.GetOrdinal(FieldDynamicID)),
				reader.GetInt64(reader.GetOrdinal(FieldXValue)),
				reader.GetInt64(reader.GetOrdinal(FieldYValue))
				);
		}

		private static IDynamicData CreateFromDatabaseValues(int descriptionID, long xDBValue, long yDBValue)
		{
			DynamicData obj = ObjectPool.New<DynamicData>();
			obj._descriptionID = descriptionID;
			obj._rawXValue = xDBValue;
			obj._rawYValue = yDBValue;
			return obj;
		}
	}
}
