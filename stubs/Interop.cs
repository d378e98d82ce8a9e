// Stand-in for the host's interop assembly (namespace Logix5000DataLogInterop), which is not here: the change
// records that pass between the library and the host, and the publisher contract the sessions wrap.
// The stand-in host behind ViewChangeManagerInterop is in StandInHost.cs.
using System;
using System.Text;

namespace Logix5000DataLogInterop
{
    /// <summary>What a change record asks for or reports.</summary>
    public enum ChangeType
    {
        Create = 0,
        Read = 1,
        ctNew = 2,
        ctAdd0 = 3,
        Update = 4,
        Delete = 5,
        CREATE = Create,
        DELETE = Delete,
        SET = Update,

        /// <summary>An add that the host has completed; it comes back on the read path.</summary>
        COMPLETE = Read
    }

    /// <summary>
    /// One change of one property of one model object; a change set is a list linked through Nested.
    /// Values travel as bytes: strings UTF-16LE without terminator, ints and enums 4 bytes little-endian,
    /// bools one byte.
    /// </summary>
    public class ChangeObj
    {
        public ChangeObj(ChangeType changeType, uint uid, string objectType, string propName, byte[] value)
        {
            this.ChangeType = changeType;
            this.UID = uid;
            this.ObjectType = objectType ?? string.Empty;
            this.PropName = propName ?? string.Empty;
            this.Value = value;
        }

        public ChangeObj(ChangeType changeType, uint uid, string objectType, string propName, string value)
            : this(changeType, uid, objectType, propName, Encode(value))
        {
        }

        public ChangeObj(ChangeType changeType, uint uid, string objectType, string propName, int value)
            : this(changeType, uid, objectType, propName, Encode(value))
        {
        }

        public ChangeObj(ChangeType changeType, uint uid, string objectType, string propName, bool value)
            : this(changeType, uid, objectType, propName, Encode(value))
        {
        }

        public ChangeObj(int changeType, uint uid, string objectType, string propName, string value)
            : this((ChangeType)changeType, uid, objectType, propName, value)
        {
        }

        public ChangeObj(int changeType, uint uid, string objectType, string propName, int value)
            : this((ChangeType)changeType, uid, objectType, propName, value)
        {
        }

        public ChangeObj(int changeType, uint uid, string objectType, string propName, bool value)
            : this((ChangeType)changeType, uid, objectType, propName, value)
        {
        }

        public ChangeType ChangeType { get; private set; }

        public uint UID { get; private set; }

        public string ObjectType { get; private set; }

        public string PropName { get; private set; }

        public byte[] Value { get; private set; }

        /// <summary>The next record of the same set, or null at its end.</summary>
        public ChangeObj Nested { get; set; }

        public int Length
        {
            get { return this.Value == null ? 0 : this.Value.Length; }
        }

        public static byte[] Encode(string value)
        {
            return Encoding.Unicode.GetBytes(value ?? string.Empty);
        }

        public static byte[] Encode(int value)
        {
            return new[] { (byte)value, (byte)(value >> 8), (byte)(value >> 16), (byte)(value >> 24) };
        }

        public static byte[] Encode(bool value)
        {
            return new[] { value ? (byte)1 : (byte)0 };
        }
    }

    /// <summary>Carries one published change set.</summary>
    public class ModelChangedEventArgs : EventArgs
    {
        public ModelChangedEventArgs(ChangeObj change)
        {
            this.Change = change;
        }

        public ChangeObj Change { get; private set; }
    }

    /// <summary>A session with the host: changes go in through Send, change sets come out through ModelChanged.</summary>
    public interface ICommittableChangePublisher : IDisposable
    {
        event EventHandler<ModelChangedEventArgs> ModelChanged;

        void Send(ChangeObj co);

        int ImmediateCommit(ChangeObj co, out string errorText);

        int Save(out string errorText);
    }
}
