/*
 * Checks that Messenger delivers each notification only to the actions registered under its key,
 * with or without an argument. Several actions on one key all run, in the order they were
 * registered.
 */
using System.Collections.Generic;
using Alrilin.Shared.WPF;
using Xunit;

namespace Alrilin.Tests;

public class MessengerTests
{
    [Fact]
    public void ANotifiedMessageReachesOnlyTheActionsRegisteredForIt()
    {
        var received = new List<string>();
        var messenger = new Messenger();
        messenger.Register("IMPORT", () => received.Add("import"));
        messenger.Register<string>("CHECKED", text => received.Add("checked " + text));
        messenger.Register<string>("CHECKED", text => received.Add("also " + text));

        messenger.NotifyColleagues("IMPORT");
        messenger.NotifyColleagues("CHECKED", "row");

        Assert.Equal(new[] { "import", "checked row", "also row" }, received);
    }
}
