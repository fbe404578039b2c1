using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Qualenia.Object
{
    /// <summary>
    /// Extension methods for assisting with Objects and serialization and deserialization
    /// </summary>
    public static class ObjectExtensions
    {
	    /// <summary>
	    /// Create an object from a type string.
	    /// </summary>
	    /// <param name="typename">
	    /// The full path and name of the object created including namespace. E.g. "Qualenia.Object.ObjectExtensions"
	    /// </param>
	    /// <returns>The newly created object.</returns>
	    public static object CreateFromString(string typename)
	    {
            // Type.GetType resolves a plain full name only in the calling assembly and mscorlib,
            // so a type from another assembly returns null here unless the name is
            // assembly-qualified.
            Type type = Type.GetType(typename);

            // If we still haven't found the proper type, we can enumerate all of the 
            // loaded assemblies and see if any of them define the type
            if(type == null)
            {
                // Assemblies are searched in load order and the first match wins, so a name
                // defined in two assemblies resolves to whichever was loaded first.
                foreach(var assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    type = assembly.GetType(typename);
                    if(type != null)
                        break;
                }
            }
            
            // Raise an exception if not type could be found
            if(type == null)
                throw new ArgumentException("Unable to find type " + typename);
            
            // Create an instance of the object
            return Activator.CreateInstance(type);
	    }
	    
	    public static T CreateFromString<T>(string typename)
	    {
	      // The cast throws InvalidCastException if the created type is not a T, and by then the
	      // instance has already been constructed.
	      return (T) CreateFromString(typename);
	    }

	    /// <summary>
	    /// Serializes the specified object to a byte array.
	    /// </summary>
	    /// <param name="source">The object to be serialized</param>
	    /// <returns>Byte array representing the serialized object</returns>
	    public static byte[] Serialize(this object source)
	    {
		    // BinaryFormatter requires every object in the graph to be marked [Serializable],
		    // otherwise Serialize throws.
		    var bf = new BinaryFormatter();
		    using (var ms = new System.IO.MemoryStream())
		    {
			    bf.Serialize(ms, source);
			    return ms.ToArray();
		    }
	    }

        public static string SerializeJson(this object source)
        {
            return JsonConvert.SerializeObject(source);
        }

        /// <summary>
        /// Converts a specified object to a pretty printed JSON string
        /// </summary>
        /// <param name="source">The object to be converted to JSON string</param>
        /// <returns>JSON string representing the object</returns>
        public static string ToPrettyJson(this object source)
        {
            // The object is serialized compactly and then reparsed, because JToken.ToString()
            // writes indented output by default.
            string jsonText = JsonConvert.SerializeObject(source);
            JToken parsedJson = JToken.Parse(jsonText);
            return parsedJson.ToString();
        }

        /// <summary>
        /// Converts a string to an enum with the specified value
        /// </summary>
        /// <param name="value">The value the string is to be converted to</param>
        /// <returns>Enum with the specified value</returns>
        public static T ToEnum<T>(this string value)
        {
            // Parsing ignores case, so "red" and "RED" give the same member; a numeric string is
            // also accepted.
            return (T)Enum.Parse(typeof(T), value, true);
        }


        public static T DeSerializeJson<T>(this string source)
        {
            return JsonConvert.DeserializeObject<T>(source);
        }
        /// <summary>
        /// Deserializes a byte array to its object form.
        /// </summary>
        /// <param name="source">The byte array of the object to be deserialized</param>
        /// <returns>The deserialized object</returns>
        public static object DeSerialize(this byte[] source)
	    {
		    using (var memStream = new MemoryStream())
		    {
			    var binForm = new BinaryFormatter();
			    memStream.Write(source, 0, source.Length);
			    // Rewinding to the start is required, because after Write the position is at the
			    // end and the formatter would read nothing.
			    memStream.Seek(0, SeekOrigin.Begin);
			    return binForm.Deserialize(memStream);
		    }
	    }
    }
}
