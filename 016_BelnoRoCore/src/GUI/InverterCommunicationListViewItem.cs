/*
 * A two-column list row for a communication log. The first column is "<---" for a response or
 * "--->" otherwise, and the second holds the message.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;

namespace BelnoRo.Core.GUI
{
  /// <summary>
  /// Used in toolbox
  /// </summary>
  [Serializable()]
  public class InverterCommunicationListViewItem : ListViewItem
  {

    public InverterCommunicationListViewItem(bool response, string message) : base(new string[] { response ? "<---" : "--->", message }) { }

    /// <summary>
    /// Deserialization constructor, which passes the saved state on to ListViewItem.
    /// </summary>
    protected InverterCommunicationListViewItem(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
