/*
 * A Dictionary<string, int> marked Serializable. Because Dictionary implements ISerializable, the
 * protected constructor below is needed to deserialize it with a binary formatter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class UnityDictionaryStringInt : Dictionary<string, int>
{
    public UnityDictionaryStringInt() { }

    protected UnityDictionaryStringInt(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
