/*
 * Pins down how the event log picks its last error message and its activated features out of the
 * Events array.
 */
using RalraVikActivationEventLog;
using Xunit;

public class ActivationEventLogTests
{
  private static Event NewEvent(string iType, string iSource, string iMessage)
  {
    return new Event { Type = iType, Source = iSource, Message = iMessage };
  }

  [Fact]
  public void GetLastErrorMessageGivesTheLastError()
  {
    // The type "ERROR" still counts, so matching is case-insensitive; when there is no error event
    // the answer is an empty string.
    EventLog log = new EventLog { Events = new[] { NewEvent("error", "a", "first"), NewEvent("info", "a", "info"), NewEvent("ERROR", "a", "last") } };
    Assert.Equal("last", log.GetLastErrorMessage());
    log.Events = new[] { NewEvent("info", "a", "info") };
    Assert.Equal("", log.GetLastErrorMessage());
  }

  [Fact]
  public void GetActivatedFeaturesReadsShowlicInfoEvents()
  {
    // Only info events from showlic count, in any letter case; the two-field message is skipped,
    // while a fourth field is ignored.
    EventLog log = new EventLog { Events = new[] {
      NewEvent("Info", "ShowLic", "viewer,2027-01-01,2026-12-31,extra"),
      NewEvent("info", "showlic", "short,2027-01-01"),
      NewEvent("error", "showlic", "bad,1,2"),
      NewEvent("info", "other", "other,1,2") } };
    Feature feature = Assert.Single(log.GetActivatedFeatures());
    Assert.Equal("viewer", feature.Name);
    Assert.Equal("2027-01-01", feature.Expiration);
    Assert.Equal("2026-12-31", feature.MainteanceEndDate);
  }
}
