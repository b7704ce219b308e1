/*
 * Holds a log of activation events and derives two results from it: the last error message and the
 * list of activated features. Both queries walk Events in order and compare Type and Source
 * ignoring case, so Events must be set before either is called.
 */
namespace RalraVikActivationEventLog
{
  using System;
  using System.Collections.Generic;

  public class EventLog
  {
    public Event[] Events
    {
      get;
      set;
    }

    /// <summary>
    /// Keeps overwriting the result on each match, so the message of the last event whose Type is
    /// "error" wins; returns an empty string when no event matches.
    /// </summary>
    public string GetLastErrorMessage()
    {
      string LastError = string.Empty;
      foreach (Event eventInfo in this.Events)
      {
        if (string.Compare(eventInfo.Type, "error", true) == 0)
        {
          LastError = eventInfo.Message;
        }
      }
      return LastError;
    }

    /// <summary>
    /// Only "info" events from source "showlic" count. Message "a,b,c,d" gives
    /// Feature("a","b","c"), with parts past the third ignored, and a message with fewer than three
    /// comma-separated parts is skipped.
    /// </summary>
    public Feature[] GetActivatedFeatures()
    {
      List<Feature> features = new List<Feature>();
      foreach (Event eventInfo in this.Events)
      {
        if (string.Compare(eventInfo.Type, "info", true) == 0 && string.Compare(eventInfo.Source, "showlic", true) == 0)
        {
          string[] eventMessage = eventInfo.Message.Split(new char[] { ',' });
          if (eventMessage.Length >= 3)
          {
            features.Add(new Feature(eventMessage[0], eventMessage[1], eventMessage[2]));
          }
        }
      }
      return features.ToArray();
    }
  }

  public class Event
  {
    public string TimeStamp
    {
      get;
      set;
    }

    public string ModuleName
    {
      get;
      set;
    }

    public string Type
    {
      get;
      set;
    }

    public string Source
    {
      get;
      set;
    }

    public string Message
    {
      get;
      set;
    }
  }

  public class Feature
  {
    public Feature(string name, string expiration, string maintenanceenddate)
    {
      this.Name = name;
      this.Expiration = expiration;
      this.MainteanceEndDate = maintenanceenddate;
    }

    public string Name { get; private set; }

    public string Expiration { get; private set; }

    public string MainteanceEndDate { get; private set; }
  }
}
