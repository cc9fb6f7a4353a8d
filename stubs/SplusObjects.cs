// Stand-in for the control system's runtime that loads a SIMPL+ module (Crestron.Logos.*): only the
// members that the module calls. Everything runs synchronously: when the host sets an input or
// receives text, the module's change handlers have run before the call returns.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Crestron.Logos.SplusObjects
{
    public enum CrestronStringEncoding { eEncodingASCII }

    public class SplusExecutionContext
    {
        public int SourceCodeLine { get; set; }
    }

    /// <summary>The module's base. The host finds the module's signals in the lists, keyed by signal index.</summary>
    public abstract class SplusObject
    {
        public readonly Dictionary<uint, AnalogInput> m_AnalogInputList = new Dictionary<uint, AnalogInput>();
        public readonly Dictionary<uint, AnalogOutput> m_AnalogOutputList = new Dictionary<uint, AnalogOutput>();
        public readonly Dictionary<uint, BufferInput> m_StringInputList = new Dictionary<uint, BufferInput>();
        public readonly Dictionary<uint, StringOutput> m_StringOutputList = new Dictionary<uint, StringOutput>();
        public SplusStructureBase NVRAM;
        readonly string instanceName;

        protected SplusObject(string InstanceName, string ReferenceID, CrestronStringEncoding nEncodingType)
        {
            instanceName = InstanceName;
        }

        public abstract object FunctionMain(object __obj__);
        public abstract void LogosSplusInitialize();
        public abstract void LogosSimplSharpInitialize();

        protected SplusExecutionContext SplusThreadStartCode(SignalEventArgs args) { return new SplusExecutionContext(); }
        protected SplusExecutionContext SplusFunctionMainStartCode() { return new SplusExecutionContext(); }
        protected void ObjectCatchHandler(Exception e) { Console.Error.WriteLine(instanceName + ": " + e); }
        protected void ObjectFinallyHandler() { }
        protected void ObjectFinallyHandler(SignalEventArgs args) { }

        // Initialization is complete once the host has called FunctionMain.
        protected void WaitForInitializationComplete() { }

        /// <summary>The 1-based place in its InOutArray of the input that changed.</summary>
        protected int GetLastModifiedArrayIndex(SignalEventArgs args)
        {
            AnalogInput input = (AnalogInput)args.Signal;
            return (int)(input.Index - input.FirstIndex) + 1;
        }

        protected void MakeString(StringOutput output, string format, params object[] args)
        {
            output.Sent.Add(string.Format(format, args));
        }
    }

    public class SignalEventArgs : EventArgs
    {
        public SignalEventArgs(object signal) { Signal = signal; }
        public object Signal { get; }
    }

    public class InputChangeHandlerWrapper
    {
        readonly Func<object, object> handler;

        public InputChangeHandlerWrapper(Func<object, object> handler, bool option) { this.handler = handler; }

        internal static void RunAll(List<InputChangeHandlerWrapper> handlers, object signal)
        {
            // Handlers run one after another on the caller's thread in this stub, whereas the
            // control system runs SIMPL+ event handlers on threads of their own, so two input
            // changes there can be handled concurrently.
            foreach (InputChangeHandlerWrapper wrapper in handlers)
                wrapper.handler(new SignalEventArgs(signal));
        }
    }

    /// <summary>Holds at most its capacity of characters.</summary>
    public class CrestronString
    {
        internal string Text = "";
        readonly int capacity;

        public CrestronString(CrestronStringEncoding encoding, int capacity, SplusObject owner) { this.capacity = capacity; }
        CrestronString(string text) { Text = text; capacity = text.Length; }

        public void UpdateValue(string value) { Text = value.Length > capacity ? value.Substring(0, capacity) : value; }

        public static implicit operator CrestronString(string text) { return new CrestronString(text); }
        public static bool operator ==(CrestronString a, CrestronString b) { return a?.Text == b?.Text; }
        public static bool operator !=(CrestronString a, CrestronString b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is CrestronString other && other.Text == Text; }
        public override int GetHashCode() { return Text.GetHashCode(); }
        public override string ToString() { return Text; }
    }

    /// <summary>A serial input that received text is appended to.</summary>
    public class BufferInput : CrestronString
    {
        public readonly List<InputChangeHandlerWrapper> OnSerialChange = new List<InputChangeHandlerWrapper>();

        public BufferInput(uint index, int capacity, SplusObject owner) : base(CrestronStringEncoding.eEncodingASCII, capacity, owner) { }

        public void Receive(string text)
        {
            UpdateValue(Text + text);
            InputChangeHandlerWrapper.RunAll(OnSerialChange, this);
        }
    }

    public class AnalogInput
    {
        internal readonly uint Index, FirstIndex;
        public readonly List<InputChangeHandlerWrapper> OnAnalogChange = new List<InputChangeHandlerWrapper>();
        ushort value;

        public AnalogInput(uint index, uint firstIndex, SplusObject owner) { Index = index; FirstIndex = firstIndex; }

        public ushort UshortValue
        {
            get { return value; }
            set { this.value = value; InputChangeHandlerWrapper.RunAll(OnAnalogChange, this); }
        }
    }

    public class AnalogOutput
    {
        public AnalogOutput(uint index, SplusObject owner) { }
        public ushort Value { get; set; }
    }

    public class StringOutput
    {
        /// <summary>Every string the module has sent on this output, in order.</summary>
        public readonly List<string> Sent = new List<string>();

        public StringOutput(uint index, SplusObject owner) { }
    }

    /// <summary>An array of signals indexed 1 to count.</summary>
    public class InOutArray<T>
    {
        readonly T[] items;

        public InOutArray(int count, SplusObject owner) { items = new T[count]; }

        public T this[uint index]
        {
            get { return items[index - 1]; }
            set { items[index - 1] = value; }
        }
    }

    public class SocketInfo
    {
        public SocketInfo(int socket, SplusObject owner) { }
        public bool ResolveHostName { get; }
    }

    public static class InitialParametersClass
    {
        public static bool ResolveHostName { get; set; }
    }

    public class SplusStructureBase
    {
        public SplusStructureBase(SplusObject caller) { }
        public void PopulateCustomAttributeList(bool value) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class SplusStructAttribute : Attribute
    {
        public SplusStructAttribute(int value, bool first, bool second) { }
    }
}

namespace Crestron.Logos.SplusLibrary
{
    using Crestron.Logos.SplusObjects;

    /// <summary>The SIMPL+ functions that the module calls. Positions are 1-based, 0 when absent.</summary>
    public static class Functions
    {
        public static bool TestForTrue(int value) { return value != 0; }
        public static int BoolToInt(bool value) { return value ? 1 : 0; }
        public static int Not(int value) { return value == 0 ? 1 : 0; }
        public static int Length(CrestronString text) { return text.Text.Length; }
        public static string Left(CrestronString text, int count) { return text.Text.Substring(0, Math.Min(count, text.Text.Length)); }
        public static string Chr(int code) { return ((char)code).ToString(); }
        public static int Find(CrestronString what, CrestronString text) { return text.Text.IndexOf(what.Text, StringComparison.Ordinal) + 1; }

        /// <summary>Returns the text up to and including <paramref name="what"/> and takes it out of <paramref name="text"/>.</summary>
        public static string Remove(CrestronString what, CrestronString text)
        {
            int end = Find(what, text);
            if (end == 0)
                return "";
            string removed = text.Text.Substring(0, end - 1 + what.Text.Length);
            text.Text = text.Text.Substring(removed.Length);
            return removed;
        }

        /// <summary>The first number in the text, 0 when there is none.</summary>
        public static int Atoi(CrestronString text)
        {
            Match number = Regex.Match(text.Text, "[0-9]+");
            return number.Success ? int.Parse(number.Value) : 0;
        }
    }
}
