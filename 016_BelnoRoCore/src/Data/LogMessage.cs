/*
 * Represents one log entry and turns it into text or XML. XmlSerializer cannot write a TimeSpan,
 * so StateRunTime is hidden and carried as an xs:duration string instead. LoadV1XmlOverloads
 * registers another set of root, element and enum names on a caller's XmlAttributeOverrides. Those
 * overrides must then be passed to the serializer to read or write that layout.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Measurements;

namespace BelnoRo.Core.Data
{
	public class LogMessage
	{
		/// <summary>
		/// XmlSerializer needs a public parameterless constructor to create instances while
		/// reading.
		/// </summary>
		public LogMessage()
		{
		}

		public LogMessage(int id, MessageType type, string state, TimeSpan stateRunTime, string message)
		{
			this.ID = id;
			this.Type = type;
			this.State = state;
			this.StateRunTime = stateRunTime;
			this.Message = message;
			// Stamped with the local clock at construction.
			this.DateTime = System.DateTime.Now;
		}

		public int ID { get; set; }
		public MessageType Type { get; set; }
		public System.DateTime DateTime { get; set; }
		public string State { get; set; }

		[XmlIgnore]
		public TimeSpan StateRunTime { get; set; }

		[XmlElement(DataType = "duration", ElementName = nameof(StateRunTime))]
		public string StateRunTimeString
		{
			// Written in ISO 8601 duration form, e.g. 90 seconds becomes PT1M30S.
			get { return XmlConvert.ToString(StateRunTime); }
			// A missing or empty element reads as zero instead of failing the parse.
			set { StateRunTime = string.IsNullOrEmpty(value) ? TimeSpan.Zero : XmlConvert.ToTimeSpan(value); }
		}

		public string Message { get; set; }

		public override string ToString()
		{
			StringBuilder t = new StringBuilder();
			this.ToString(t);
			return t.ToString();
		}

		public void ToString(StringBuilder builder)
		{
			if (this.State == null)
			{
				builder.AppendFormat("[{0:MM/dd/yy HH:mm:ss}] {1} > {2}\r\n", this.DateTime, this.Type.ToReadableString(), this.Message);
			}
			else
			{
				// State is right-aligned in 25 characters, and the run time uses hh, the hours
				// component only, so 1 day 2 hours prints as 02:00:00.
				builder.AppendFormat("[{0:MM/dd/yy HH:mm:ss}] [{1,25} : {2:hh\\:mm\\:ss}] {3} > {4}\r\n", this.DateTime, this.State, this.StateRunTime, this.Type.ToReadableString(), this.Message);
			}
		}

		public static void LoadV1XmlOverloads(XmlAttributeOverrides xOvers)
		{
			var messageStateAttr = new XmlAttributes()
			{
				XmlRoot = new XmlRootAttribute("SlotMessage")
			};
			xOvers.Add(typeof(LogMessage), messageStateAttr);

			var messageTypeAttr = new XmlAttributes();
			messageTypeAttr.XmlElements.Add(new XmlElementAttribute("type"));
			// Each override renames one member or enum value: Type becomes element type, and the
			// enum values below get upper-case names.
			xOvers.Add(typeof(LogMessage), nameof(Type), messageTypeAttr);

			var debugTypeAttr = new XmlAttributes()
			{
				XmlEnum = new XmlEnumAttribute("DEBUG")
			};
			xOvers.Add(typeof(MessageType), nameof(MessageType.Debug), debugTypeAttr);

			var messageAttrType = new XmlAttributes()
			{
				XmlEnum = new XmlEnumAttribute("MESSAGE")
			};
			xOvers.Add(typeof(MessageType), nameof(MessageType.Info), messageAttrType);

			var warningAttrType = new XmlAttributes()
			{
				XmlEnum = new XmlEnumAttribute("WARNING")
			};
			xOvers.Add(typeof(MessageType), nameof(MessageType.Warning), warningAttrType);

			var errorAttrType = new XmlAttributes()
			{
				XmlEnum = new XmlEnumAttribute("ERROR")
			};
			xOvers.Add(typeof(MessageType), nameof(MessageType.Error), errorAttrType);

			var dateTimeType = new XmlAttributes();
			dateTimeType.XmlElements.Add(new XmlElementAttribute("time"));
			xOvers.Add(typeof(LogMessage), nameof(DateTime), dateTimeType);

			var messageText = new XmlAttributes();
			messageText.XmlElements.Add(new XmlElementAttribute("message"));
			xOvers.Add(typeof(LogMessage), nameof(Message), messageText);

			var idType = new XmlAttributes();
			idType.XmlElements.Add(new XmlElementAttribute("messageCount"));
			xOvers.Add(typeof(LogMessage), nameof(ID), idType);
		}
	}
}
