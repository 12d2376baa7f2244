// The start's stand-in for the touch screen. With no scene, nothing wires a button to its handler,
// so typed lines do what a tap would: "views" lists the active views and project components with
// public On... handlers (the methods the scene's buttons call) and the active buttons and toggles,
// "click View Handler [args]" calls a handler as its button would, "press Name" taps a button or
// toggle by its object name, "type View field text" types text into a view's input field, "quit"
// quits. Where several share a name, "Name#N" picks the Nth.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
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
                    foreach (IGrouping<Type, MonoBehaviour> group in ActiveViews().GroupBy(v => v.GetType()))
                    {
                        string handlers = string.Join(", ", Handlers(group.Key).Select(m =>
                            m.Name + "(" + string.Join(", ", m.GetParameters().Select(p => p.ParameterType.Name)) + ")"));
                        _output.WriteLine("> " + group.Key.Name + (group.Count() > 1 ? " x" + group.Count() : "") + ": " + handlers);
                    }
                    _output.WriteLine("> buttons: " + string.Join(", ", Controls<Button>().Select(b => b.name).Distinct()));
                    _output.WriteLine("> toggles: " + string.Join(", ", Controls<Toggle>().Select(t => t.name + (t.isOn ? " (on)" : "")).Distinct()));
                    _output.WriteLine("> sliders: " + string.Join(", ", Controls<Slider>().Select(s => s.name + " " + s.value.ToString(CultureInfo.InvariantCulture)
                        + " (" + s.minValue.ToString(CultureInfo.InvariantCulture) + ".." + s.maxValue.ToString(CultureInfo.InvariantCulture) + ")").Distinct()));
                    break;
                case "click":
                    Click(FindView(words[1]), words[2], words.Skip(3).ToArray());
                    break;
                case "press":
                    Press(string.Join(" ", words.Skip(1)));
                    break;
                case "slide":
                    Slide(words[1], words[2]);
                    break;
                case "type":
                    TypeText(FindView(words[1]), words[2], string.Join(" ", words.Skip(3)));
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    _output.WriteLine("> commands: views | click View Handler [args] | press Name | slide Name value | type View field text | quit");
                    break;
            }
        }

        /// <summary>
        /// The scene views, and the project's components that have handlers (sub-panels, list
        /// items, popups).
        /// </summary>
        private static MonoBehaviour[] ActiveViews()
        {
            return UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
                .Where(v => v is UnitySceneBehaviour || Handlers(v.GetType()).Length > 0).ToArray();
        }

        private static T[] Controls<T>() where T : Selectable
        {
            return UnityEngine.Object.FindObjectsOfType<T>().Where(c => c.IsActive()).ToArray();
        }

        private static MethodInfo[] Handlers(Type type)
        {
            return type.GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .Where(m => m.Name.StartsWith("On") && !m.IsSpecialName && m.DeclaringType.Assembly == typeof(TouchInput).Assembly
                    && !cMessages.Contains(m.Name) && (m.DeclaringType.Namespace == null || !m.DeclaringType.Namespace.StartsWith("UnityEngine")))
                .ToArray();
        }

        /// <summary>
        /// "Name" or "Name#N": the Nth (from 1) of those whose type or object name is Name.
        /// </summary>
        private static T Pick<T>(IEnumerable<T> candidates, string name, Func<T, string> typeName) where T : Component
        {
            string[] parts = name.Split('#');
            int index = parts.Length > 1 ? int.Parse(parts[1], CultureInfo.InvariantCulture) - 1 : 0;
            T found = candidates.Where(c => typeName(c) == parts[0] || c.name == parts[0]).Skip(index).FirstOrDefault();
            if (found == null)
                throw new ArgumentException("No active " + typeof(T).Name + " " + name);
            return found;
        }

        private static MonoBehaviour FindView(string name)
        {
            return Pick(ActiveViews(), name, v => v.GetType().Name);
        }

        /// <summary>
        /// A tap on a button or toggle: its pointer click, which fires onClick or flips the toggle.
        /// </summary>
        private void Press(string name)
        {
            Selectable control = Pick(Controls<Button>().Cast<Selectable>().Concat(Controls<Toggle>()), name, c => c.GetType().Name);
            var tap = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            if (control is Button)
                ((Button)control).OnPointerClick(tap);
            else
                ((Toggle)control).OnPointerClick(tap);
            _output.WriteLine("> pressed " + name + (control is Toggle ? (((Toggle)control).isOn ? " (on)" : " (off)") : ""));
        }

        private void Click(MonoBehaviour view, string handlerName, string[] args)
        {
            // A handler, or another public method of the project's that a scene's event calls.
            MethodInfo handler = view.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == handlerName && m.GetParameters().Length == args.Length && m.DeclaringType.Assembly == typeof(TouchInput).Assembly
                    && (m.DeclaringType.Namespace == null || !m.DeclaringType.Namespace.StartsWith("UnityEngine")));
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
        /// A drag of the active slider of that name to a value (kept within its range), which
        /// fires onValueChanged as a drag does.
        /// </summary>
        private void Slide(string name, string value)
        {
            Slider slider = Pick(Controls<Slider>(), name, s => s.GetType().Name);
            slider.value = float.Parse(value, CultureInfo.InvariantCulture);
            _output.WriteLine("> " + name + " = " + slider.value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The input field is the view's field or property of that name, or the child of that name.
        /// </summary>
        private void TypeText(MonoBehaviour view, string fieldName, string text)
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
            // An event's data: a tap on the active object of that name (Name#N).
            if (typeof(BaseEventData).IsAssignableFrom(type))
            {
                GameObject target = Pick(UnityEngine.Object.FindObjectsOfType<Transform>(), text, t => t.name).gameObject;
                return new PointerEventData(EventSystem.current)
                {
                    button = PointerEventData.InputButton.Left,
                    pointerPress = target,
                    rawPointerPress = target,
                    pointerEnter = target,
                    selectedObject = target,
                    position = target.transform.position
                };
            }
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }
}
