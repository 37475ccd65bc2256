using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BelnoRo.Tests.UI
{
    /// <summary>
    /// The base of the runners that work in the application domain of the shared demo program: reads
    /// and acts on the main window's GUI thread and finds its open windows.
    /// </summary>
    public abstract class GuiRunner : MarshalByRefObject
    {
        protected const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        public override object InitializeLifetimeService() => null;

        protected static Form MainForm => (Form)typeof(Program).GetProperty("MainForm", Any).GetValue(null);

        /// <summary>
        /// The field of the owner's type or of one of its base types.
        /// </summary>
        protected static object Field(object owner, string name)
        {
            var type = owner.GetType();
            while (type.GetField(name, Any) == null)
                type = type.BaseType;
            return type.GetField(name, Any).GetValue(owner);
        }

        protected static T Field<T>(object owner, string name) => (T)Field(owner, name);

        protected static object Call(object owner, string name, params object[] args) => owner.GetType().GetMethod(name, Any).Invoke(owner, args);

        protected static T OnGui<T>(Func<T> action) => (T)MainForm.Invoke(action);

        protected static void OnGui(Action action) => MainForm.Invoke(action);

        /// <summary>
        /// Queues an action on the GUI thread, for clicks that open a modal dialog.
        /// </summary>
        protected static void Later(Action action) => MainForm.BeginInvoke(action);

        protected static Form OpenForm(string typeName) => Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == typeName && f.Visible);
    }
}
