/*
 * A Dictionary<string, bool> marked Serializable. Because Dictionary implements ISerializable, a
 * binary formatter needs the protected constructor below to rebuild the object on load.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

[Serializable]
public class UnityDictionaryStringBool : Dictionary<string, bool>
{
    public UnityDictionaryStringBool() { }

    protected UnityDictionaryStringBool(SerializationInfo info, StreamingContext context) : base(info, context) { }
}
