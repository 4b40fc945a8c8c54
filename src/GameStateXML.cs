/*
 * Converts objects to and from XML text with XmlSerializer, and writes or reads that text as files
 * under Application.persistentDataPath. The type is resolved by name with Type.GetType, so callers
 * pass a plain class name such as ManagerData. Strings pass through UTF-8 byte arrays in both
 * directions.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Text;
using UnityEngine;
using System.Linq;

public class GameStateXML : MonoBehaviour
{
	public static string UTF8ByteArrayToString(byte[] characters)
	{
        UTF8Encoding encoding = new UTF8Encoding();
    	string constructedString = encoding.GetString(characters);
    	return (constructedString);
	}
	
	public static byte[] StringToUTF8ByteArray(string pXmlString)
	{
	    UTF8Encoding encoding = new UTF8Encoding();
	    byte[] byteArray = encoding.GetBytes(pXmlString);
	    return byteArray;
	}
	
	public static string SerializeObject(object pObject, string typeName)
	{
		Type myType;
		myType = Type.GetType(typeName);
		
	    string XmlizedString = null;
	    MemoryStream memoryStream = new MemoryStream();
	    XmlSerializer xs = new XmlSerializer(myType);
	    XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
	    xs.Serialize(xmlTextWriter, pObject);
	    // Reads the buffered XML back from the writer's underlying stream; ToArray copies the
	    // whole buffer regardless of the stream position.
	    memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
	    XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
	    return XmlizedString;
	}
	
	public static object DeserializeObject(string pXmlizedString, string typeName)
	{	
		Type myType;
		myType = Type.GetType(typeName);
	    XmlSerializer xs = new XmlSerializer(myType);
	    MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
	    return xs.Deserialize(memoryStream);
	}
	
	public static void CreateXML(string _FileName, string _data)
	{
		string _DataPath = Application.persistentDataPath;
		Debug.Log("Saving game to: " + UnityEngine.Application.persistentDataPath + "/" + _FileName);
			
		StreamWriter writer; 
	    // An existing file is deleted first, so each save fully replaces the previous one.
	    FileInfo file = new FileInfo( _DataPath + "/" + _FileName);
	    if(!file.Exists)
	    {
	        writer = file.CreateText();
	    }
	    else
	    {
	        file.Delete();
	        writer = file.CreateText();
	    }
	    writer.Write(_data);
	    writer.Close();
	}
	
	public static string LoadXML(string _FileName)
	{
		string _DataPath = Application.persistentDataPath;
		// Reads the whole file as one string; parsing is left to the caller.
		StreamReader reader = File.OpenText( _DataPath + "/" + _FileName);
		string _info = reader.ReadToEnd();
		reader.Close();
		return _info;
	}
}
