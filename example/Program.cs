// The start: plays the engine's part. It registers the two scenes, loads UI_Scene, then reads one command a
// line from standard input until it ends, and after each runs frames until what it started has settled.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        Launch();
        string line;
        // ReadLine gives null only at the end of input, so the loop stops there and nothing else
        // ends the program.
        while ((line = Console.ReadLine()) != null)
        {
            Run(line);
        }
    }

    public static void Launch()
    {
        // The device's language: the cash label formats as currency in it.
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Scenes.Register();
        SceneManager.LoadSceneAsync(0);
        Engine.Settle();
    }

    public static void Run(string line)
    {
        // Splits on whitespace but keeps a double-quoted run as one word with its quotes stripped,
        // so `call T.M "a b" 3` gives the words call, T.M, a b and 3.
        string[] words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
        // A blank or all-space line has no words: it is neither echoed nor followed by a Settle.
        if (words.Length == 0)
        {
            return;
        }
        Console.WriteLine("> " + line.Trim());
        // rest is the raw text after the command word, so click and answer take a name with spaces
        // without quoting, while call uses the split words.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        try
        {
            switch (words[0])
            {
                case "click": Click(rest); break;
                // A call with no target makes words[1] throw; the catch below prints that instead.
                case "call": Call(words[1], words.Skip(2).ToArray()); break;
                // The invariant culture makes "0.5" parse with a dot whatever CurrentCulture is
                // set to.
                case "wait": Engine.Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                case "finish": Finish(); break;
                case "pause": Engine.SendMessageToAll("OnApplicationPause", true); break;
                case "resume": Engine.SendMessageToAll("OnApplicationPause", false); break;
                case "answer": Answer(rest); break;
                case "show": Show(); break;
                default: Console.WriteLine("Commands: click NAME, call TYPE.METHOD [ARG...], wait SECONDS, finish, pause, resume, answer RATED|REMIND|DECLINED, show"); break;
            }
        }
        catch (Exception e)
        {
            // Call goes through MethodInfo.Invoke, which wraps whatever the game method throws in
            // a TargetInvocationException, so the inner message is the useful one.
            Console.WriteLine("Error: " + (e is TargetInvocationException ? e.InnerException : e).Message);
        }
        // Runs after every command, including failed and unknown ones.
        Engine.Settle();
    }

    static IEnumerable<GameObject> Active()
    {
        return Engine.SceneObjects().Where(go => go.activeInHierarchy);
    }

    static string Label(GameObject go)
    {
        // A button's caption is taken from the Text on its first child, the layout Scenes gives
        // level buttons and popup buttons.
        Text label = go.transform.childCount > 0 ? go.transform.GetChild(0).GetComponent<Text>() : null;
        return label == null ? null : label.text;
    }

    static void Click(string name)
    {
        // Matches the object name or its caption and takes the first active match that has a
        // Button, so objects without one are skipped; equal names in hidden panels are never
        // reached.
        Button button = Active().Where(go => go.name == name || Label(go) == name).Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null);
        if (button == null)
        {
            Console.WriteLine("No active button " + name + ".");
        }
        else if (!button.interactable)
        {
            Console.WriteLine("Button " + name + " is locked.");
        }
        else
        {
            button.onClick.Invoke();
        }
    }

    static void Call(string target, string[] arguments)
    {
        // The target must be Type.Member; with no dot, the index 1 throws and the command ends
        // with an error.
        string typeName = target.Split('.')[0], memberName = target.Split('.')[1];
        // Types are looked up by simple name in the assembly holding UIManager; First throws when
        // none matches.
        Type type = typeof(UIManager).Assembly.GetTypes().First(t => t.Name == typeName);
        // A property wins over any method of that name; its getter runs with no arguments because
        // values stays null.
        PropertyInfo property = type.GetProperty(memberName);
        MethodInfo getter = property == null ? null : property.GetGetMethod();
        // values is assigned inside the First lambda below; First stops at the first overload
        // whose arguments parse, so values ends up holding that overload's arguments.
        object[] values = null;
        // Overloads with a parameter of another type than string are tried first: "0" is an index before it is an id.
        MethodInfo method = getter ?? type.GetMethods().Where(m => m.Name == memberName)
            .OrderBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string)))
            .First(m => (values = Parse(m.GetParameters(), arguments)) != null);
        // A static member needs no object; an instance member runs on the first component of that
        // type found on an active object.
        object component = method.IsStatic ? null : Active().SelectMany(go => go.GetComponents<Component>()).FirstOrDefault(type.IsInstanceOfType);
        if (!method.IsStatic && component == null)
        {
            Console.WriteLine("No active " + typeName + ".");
            return;
        }
        object result = method.Invoke(component, values ?? new object[0]);
        if (method.ReturnType != typeof(void))
        {
            Console.WriteLine("= " + Format(result));
        }
    }

    static object[] Parse(ParameterInfo[] parameters, string[] arguments)
    {
        // An overload is rejected when there are more arguments than parameters, or when a
        // parameter left without an argument is not optional.
        if (arguments.Length > parameters.Length || parameters.Skip(arguments.Length).Any(p => !p.IsOptional))
        {
            return null;
        }
        try
        {
            // Missing trailing arguments take their declared defaults: for M(int a, int b = 2)
            // with the argument "5", the values are 5 and 2.
            return parameters.Select((p, i) => i < arguments.Length ? Parse(arguments[i], p.ParameterType) : p.DefaultValue).ToArray();
        }
        catch (FormatException)
        {
            // Only a FormatException marks a mismatch; other parse errors, such as an unknown enum
            // name, end the command through Run's catch.
            return null;
        }
    }

    // A plain class is read as its public fields in order, separated by commas; art as a blank one with that name.
    static object Parse(string text, Type type)
    {
        if (type == typeof(string))
        {
            return text;
        }
        if (type.IsEnum)
        {
            return Enum.Parse(type, text);
        }
        if (type.IsPrimitive)
        {
            // Covers numbers and bool, read with the invariant culture, so "1.5" becomes 1.5f for
            // a float parameter.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
        // The type needs a public parameterless constructor, as Activator.CreateInstance requires
        // one.
        object value = Activator.CreateInstance(type);
        if (value is UnityEngine.Object)
        {
            ((UnityEngine.Object)value).name = text;
            return value;
        }
        // The split is flat: "3,x" fills a first int field with 3 and a second string field with
        // "x"; fields beyond the parts keep their defaults.
        string[] parts = text.Split(',');
        FieldInfo[] fields = type.GetFields();
        for (int i = 0; i < parts.Length; i++)
        {
            fields[i].SetValue(value, Parse(parts[i], fields[i].FieldType));
        }
        return value;
    }

    static string Format(object value)
    {
        if (value == null || value is string || value.GetType().IsPrimitive)
        {
            return value == null ? "null" : value.ToString();
        }
        // Other objects print as their public fields, recursively, as in { isLocked = True,
        // primaryUnlockValue = 500 }.
        return "{ " + string.Join(", ", value.GetType().GetFields().Select(f => f.Name + " = " + Format(f.GetValue(value)))) + " }";
    }

    static void Finish()
    {
        GameObject finishLine = Active().FirstOrDefault(go => go.GetComponent<FinishLine>() != null);
        // The car is found by its PlayerCollider tag, as Scenes tags the vehicle prefabs.
        Collider car = Active().Where(go => go.CompareTag("PlayerCollider")).Select(go => go.GetComponent<Collider>()).FirstOrDefault(c => c != null);
        if (finishLine == null || car == null)
        {
            Console.WriteLine("No car and finish line here.");
            return;
        }
        // Sends OnTriggerEnter to the finish line with the car's collider, standing in for the
        // physics contact that would end a race.
        Engine.SendMessage(finishLine, "OnTriggerEnter", car);
    }

    static void Answer(string answer)
    {
        // Open is set when a rate dialog is created and cleared when it is answered.
        if (AndroidRateUsPopUp.Open == null)
        {
            Console.WriteLine("No rate dialog is open.");
            return;
        }
        // Enum.Parse here is case-sensitive, so "rated" fails; CLOSED is accepted too, though the
        // help lists three answers.
        AndroidRateUsPopUp.Open.Answer((AndroidDialogResult)Enum.Parse(typeof(AndroidDialogResult), answer));
    }

    static void Show()
    {
        foreach (GameObject go in Active())
        {
            int depth = 0;
            // Counts ancestors to indent two spaces per level; a locked Unlock button under
            // HeroMenu under Canvas prints as "    Unlock [button, locked]".
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                depth++;
            }
            Text text = go.GetComponent<Text>();
            Button button = go.GetComponent<Button>();
            Console.WriteLine(new string(' ', 2 * depth) + go.name + (text == null ? "" : " \"" + text.text + "\"")
                + (button == null ? "" : button.interactable ? " [button]" : " [button, locked]"));
        }
    }
}
