/*
 * A Dictionary<string, float> marked Serializable. Because Dictionary implements ISerializable,
 * the protected constructor below is needed to deserialize it with a binary formatter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class UnityDictionaryStringFloat : Dictionary<string, float>
{
    public UnityDictionaryStringFloat() { }

    protected UnityDictionaryStringFloat(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
