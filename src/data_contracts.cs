/*
 * Serializable contracts for a session request, a converted-file result, and cache and file
 * request/response pairs. The cache and file classes share one contract namespace, while the first
 * two use the default.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

[DataContract]
public class ServiceSessionRequest
{
  /// <summary>
  /// Serialized under the name "class" rather than the field name Class.
  /// </summary>
  [DataMember(Name = "class")]
  public string Class;
}

[DataContract]
public class eDwConvertedFile
{
  [DataMember]
  public string ModelCacheName;

  [DataMember]
  public string FileName;
  
  [DataMember]
  public string ErrorCode;

  [DataMember]
  public List<string> ErrorData;
  
  [DataMember]
  public string ServerID;

  [DataMember]
  public string LicenseKey;

  /// <summary>
  /// Sets the strings to empty and ErrorData to an empty list, so those members serialize as empty
  /// rather than null. ServerID is read once from EDrawings.Utils.GetServerID when the object is
  /// built.
  /// </summary>
  public eDwConvertedFile()
  {
    ModelCacheName = "";
    FileName = "";
    ErrorCode = "";
    ErrorData = new List<string>();
    ServerID = EDrawings.Utils.GetServerID();
    LicenseKey = "";
  }
}

[DataContract(Namespace="http://www.viewerservice.example/translate")]
public class CacheRequest
{
  [DataMember]
  public string GUID {get; set;}
}

[DataContract(Namespace="http://www.viewerservice.example/translate")]
public class CacheResponse
{
  [DataMember]
  public string IsCached {get; set;}

  [DataMember]
  public string Contents {get; set;}
}

[DataContract(Namespace="http://www.viewerservice.example/translate")]
public class FileRequestData
{
  [DataMember]
  public string Title {get; set;}

  [DataMember]
  public string Contents {get; set;}

  [DataMember]
  public long Stamp {get; set;}
}

[DataContract(Namespace="http://www.viewerservice.example/translate")]
public class FileResponseData
{
  [DataMember]
  public string Title {get; set;}

  [DataMember]
  public string Contents {get; set;}

  [DataMember]
  public string XMLContents {get; set;}
}
