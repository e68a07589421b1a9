/*
 * Builds a BinaryFormatter that writes Unity Color values through a surrogate as four named floats
 * r, g, b and a, and reads them back by the same names.
 */
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public static class SerializeUtil
{
    public static BinaryFormatter CreateBinaryFormatter() {
        BinaryFormatter formatter = new BinaryFormatter();
        SurrogateSelector surrogateSelector = new SurrogateSelector();
        // Registered for Color only; other types fall back to the formatter's default handling.
        surrogateSelector.AddSurrogate( typeof(Color), new StreamingContext(StreamingContextStates.All), new ColorSerializationSurrogate());
        formatter.SurrogateSelector = surrogateSelector;
        return( formatter);
    }
}


sealed class ColorSerializationSurrogate : ISerializationSurrogate
{
    public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context)
    {
        Color c = (Color)obj;
        info.AddValue( "r", c.r);
        info.AddValue( "g", c.g);
        info.AddValue( "b", c.b);
        info.AddValue( "a", c.a);
    }

    public System.Object SetObjectData(System.Object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector) {
        Color c = (Color)obj;
        c.r = info.GetSingle( "r");
        c.g = info.GetSingle( "g");
        c.b = info.GetSingle( "b");
        c.a = info.GetSingle( "a");
        // Color is a struct, so c is a copy; reboxing it into obj and returning it is what hands
        // the filled value back.
        obj = c;
        return obj;
    }
}
