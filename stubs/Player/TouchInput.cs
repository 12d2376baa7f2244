// The start's stand-in for the touch screen. With no scene, nothing wires a button to its handler,
// so typed lines do what a tap would: "views" lists the active views and their public On...
// handlers (the methods the scene's buttons call), "click View Handler [args]" calls a handler as
// its button would, "type View field text" types text into a view's input field, "quit" quits.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public sealed class TouchInput
    {
        private const BindingFlags cMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // The engine's and the views' own calls, which no button makes.
        private static readonly string[] cMessages = { "OnEnable", "OnDisable", "OnDestroy", "OnStart", "OnSceneEnabled", "OnApplicationQuit", "OnApplicationFocus" };

        private readonly ConcurrentQueue<string> _lines = new ConcurrentQueue<string>();
        private readonly TextWriter _output;

        /// <summary>
        /// Lines are read on a thread of their own and acted on between frames.
        /// </summary>
        public TouchInput(TextReader input, TextWriter output)
        {
            _output = output;
            var reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    _lines.Enqueue(line);
            });
            reader.IsBackground = true;
            reader.Start();
        }

        public void ProcessPending()
        {
            string line;
            while (_lines.TryDequeue(out line))
            {
                try
                {
                    Execute(line.Trim());
                }
                catch (Exception e)
                {
                    _output.WriteLine("> " + (e is TargetInvocationException && e.InnerException != null ? e.InnerException : e).Message);
                }
            }
        }

        public void Execute(string line)
        {
            string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return;

            switch (words[0])
            {
                case "views":
                    foreach (UnitySceneBehaviour view in ActiveViews())
                    {
                        string handlers = string.Join(", ", Handlers(view).Select(m =>
                            m.Name + "(" + string.Join(", ", m.GetParameters().Select(p => p.ParameterType.Name)) + ")"));
                        _output.WriteLine("> " + view.GetType().Name + ": " + handlers);
                    }
                    break;
                case "click":
                    Click(FindView(words[1]), words[2], words.Skip(3).ToArray());
                    break;
                case "type":
                    TypeText(FindView(words[1]), words[2], string.Join(" ", words.Skip(3)));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    _output.WriteLine("> commands: views | click View Handler [args] | type View field text | quit");
                    break;
            }
        }

        private static UnitySceneBehaviour[] ActiveViews()
        {
            return UnityEngine.Object.FindObjectsOfType<UnitySceneBehaviour>();
        }

        private static MethodInfo[] Handlers(UnitySceneBehaviour view)
        {
            return view.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name.StartsWith("On") && !m.IsSpecialName && m.DeclaringType.Assembly == view.GetType().Assembly
                    && !cMessages.Contains(m.Name))
                .ToArray();
        }

        private static UnitySceneBehaviour FindView(string name)
        {
            UnitySceneBehaviour view = ActiveViews().FirstOrDefault(v => v.GetType().Name == name || v.gameObject.name == name);
            if (view == null)
                throw new ArgumentException("No active view " + name);
            return view;
        }

        private void Click(UnitySceneBehaviour view, string handlerName, string[] args)
        {
            MethodInfo handler = Handlers(view).FirstOrDefault(m => m.Name == handlerName && m.GetParameters().Length == args.Length);
            if (handler == null)
                throw new ArgumentException(view.GetType().Name + " has no handler " + handlerName + " taking " + args.Length + " arguments");

            ParameterInfo[] parameters = handler.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                values[i] = Convert(args[i], parameters[i].ParameterType);

            handler.Invoke(view, values);
            _output.WriteLine("> " + view.GetType().Name + "." + handlerName);
        }

        /// <summary>
        /// The input field is the view's field or property of that name, or the child of that name.
        /// </summary>
        private void TypeText(UnitySceneBehaviour view, string fieldName, string text)
        {
            InputField input = null;
            for (Type type = view.GetType(); type != null && input == null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(fieldName, cMembers) ?? type.GetField("_" + fieldName, cMembers);
                PropertyInfo property = type.GetProperty(fieldName, cMembers);
                object value = field != null ? field.GetValue(view) : property != null ? property.GetValue(view, null) : null;
                input = value as InputField ?? (value is Component ? ((Component)value).GetComponent<InputField>() : null);
            }
            if (input == null)
            {
                Transform child = view.GetComponentsInChildren<Transform>(true).FirstOrDefault(t => t.name == fieldName);
                input = child != null ? child.GetComponent<InputField>() : null;
            }
            if (input == null)
                throw new ArgumentException(view.GetType().Name + " has no input field " + fieldName);

            input.text = text;
            input.onEndEdit.Invoke(text);
            _output.WriteLine("> " + view.GetType().Name + "." + fieldName + " = " + text);
        }

        private static object Convert(string text, Type type)
        {
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
