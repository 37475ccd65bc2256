using BelnoRo.Core.Data.DataBase;

namespace BelnoRo.Core.Data.Dynamics
{
    /// <summary>
    /// Axis metadata for a dynamic chart line, stored once and referred to by ID.
    /// </summary>
    public interface IDynamicDataDescription : IDatabaseObject<IDynamicDataDescription>
    {
        /// <summary>
        /// Gets or sets the ID.
        /// </summary>
        int ID { get; set; }

        /// <summary>
        /// Gets the X Axis Name.
        /// </summary>
        string XName { get; }

        /// <summary>
        /// Gets the Y Axis Name.
        /// </summary>
        string YName { get; }

        /// <summary>
        /// Gets an enum describing the X axis used type.
        /// </summary>
        DynamicDataTypes XType { get; }

        /// <summary>
        /// Gets an enum describing the Y axis used type.
        /// </summary>
        DynamicDataTypes YType { get; }

        /// <summary>
        /// Gets whether the X value must always be set by plugins.
        /// </summary>
        bool XMustBeSetByApplication { get; }

        /// <summary>
        /// Gets whether the Y value must always be set by plugins.
        /// </summary>
        bool YMustBeSetByApplication { get; }

        /// <summary>
        /// Gets a simple multiplier value for X.
        /// </summary>
        int XMultiplier { get; }

        /// <summary>
        /// Gets a simple multiplier value for Y.
        /// </summary>
        int YMultiplier { get; }

        /// <summary>
        /// Gets the X value type name.
        /// </summary>
        string XTypeName { get; }

        /// <summary>
        /// Gets the X value unit.
        /// </summary>
        string XTypeUnit { get; }

        /// <summary>
        /// Gets the X value type name with unit (if any).
        /// </summary>
        string XTypeNameWithUnit { get; }

        /// <summary>
        /// Gets a full descriptor of the X value type, containing name and unit.
        /// </summary>
        string XFullDescription { get; }


        /// <summary>
        /// Gets the Y value type name.
        /// </summary>
        string YTypeName { get; }

        /// <summary>
        /// Gets the Y value unit.
        /// </summary>
        string YTypeUnit { get; }

        /// <summary>
        /// Gets the Y value type name with unit (if any).
        /// </summary>
        string YTypeNameWithUnit { get; }

        /// <summary>
        /// Gets a full descriptor of the Y value type, containing name and unit.
        /// </summary>
        string YFullDescription { get; }
    }
}
