using System;
using System.Reflection;
using System.Runtime.Serialization;

// Binds each saved type name to the type of this build, so saves written by an earlier build still load.
public sealed class VersionDeserializationBinder : SerializationBinder
{
    private static Assembly s_game = typeof(VersionDeserializationBinder).Assembly;

    public override Type BindToType(string assemblyName, string typeName)
    {
        return Type.GetType(typeName + ", " + assemblyName, LoadAssembly, FindType);
    }

    private static Assembly LoadAssembly(AssemblyName name)
    {
        try
        {
            return Assembly.Load(name);
        }
        catch (Exception)
        {
            return s_game;
        }
    }

    private static Type FindType(Assembly assembly, string name, bool ignoreCase)
    {
        Type type = s_game.GetType(name);
        if (type == null)
        {
            type = assembly != null ? assembly.GetType(name) : Type.GetType(name);
        }
        return type;
    }
}
