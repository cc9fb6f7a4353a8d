/*
 * Drives the module through the signal lists the host uses. Route requests go in on analog inputs
 * keyed by output number, and device text goes in on string input 0. The checks read the commands
 * sent on string output 0 and the route feedback on the analog outputs. xUnit builds a new
 * instance for each test, so each test starts with a freshly started module.
 */
using System.Collections.Generic;
using Crestron.Logos.SplusObjects;
using UserModule_SOLTABEX;
using Xunit;

public class ModuleTests
{
    const string CrLf = "\r\n";
    readonly UserModuleClass_SOLTABEX module = new UserModuleClass_SOLTABEX("S-1", "1", CrestronStringEncoding.eEncodingASCII);
    readonly List<string> sent;

    // Started as the host starts it; the signal lists are keyed by signal index.
    public ModuleTests()
    {
        module.LogosSplusInitialize();
        module.LogosSimplSharpInitialize();
        module.FunctionMain(null);
        // The list is read once and kept, because every later command is added to this same list.
        sent = module.m_StringOutputList[0].Sent;
    }

    void SetOutputSource(uint output, ushort source) { module.m_AnalogInputList[output].UshortValue = source; }
    void Receive(string text) { module.m_StringInputList[0].Receive(text); }
    ushort Feedback(uint output) { return module.m_AnalogOutputList[output].Value; }

    [Fact]
    public void StartAsksForStatusWithoutDelimiter()
    {
        // The start-up request carries no CR LF, unlike the route commands.
        Assert.Equal(new[] { "Status." }, sent);
    }

    [Fact]
    public void SourceRoutesToOutputUpTo32()
    {
        SetOutputSource(7, 3);
        // A source above 32 sends nothing, so only the first call adds a command.
        SetOutputSource(7, 33);
        Assert.Equal(new[] { "Status.", "3B7." + CrLf }, sent);
    }

    [Fact]
    public void SourceZeroDisconnectsOutput()
    {
        SetOutputSource(7, 0);
        Assert.Equal("7$." + CrLf, sent[1]);
    }

    [Fact]
    public void RouteRepliesSetFeedback()
    {
        // One receive can hold several replies ended by CR LF, and the leading space before V:
        // still matches.
        Receive("AV: 5->12" + CrLf + " V: 2->3" + CrLf);
        Assert.Equal(5, Feedback(12));
        Assert.Equal(2, Feedback(3));
    }

    [Fact]
    public void OffOrClosedReplyClearsFeedback()
    {
        Receive("AV: 5->12" + CrLf + "AV: 4->9" + CrLf);
        Receive("AV: 12 OFF" + CrLf + " V: 9 CLOSED" + CrLf);
        Assert.Equal(0, Feedback(12));
        Assert.Equal(0, Feedback(9));
    }

    [Fact]
    public void OtherReplyChangesNothing()
    {
        // An unknown prefix drops only its own line, so the next reply still applies.
        Receive("VV: 5->12" + CrLf + "AV: 6->13" + CrLf);
        Assert.Equal(0, Feedback(12));
        Assert.Equal(6, Feedback(13));
    }

    [Fact]
    public void ReplyNamingNoOutputFrom1To32IsDroppedAndParsingGoesOn()
    {
        Receive("AV: 5->33" + CrLf + "AV: OFF" + CrLf);
        Receive("AV: 6->13" + CrLf);
        Assert.Equal(6, Feedback(13));
    }

    [Fact]
    public void SplitReplyAppliesAtItsDelimiter()
    {
        // Without CR LF the text waits in the buffer until the next receive completes the reply.
        Receive("AV: 5->1");
        Assert.Equal(0, Feedback(1));
        Receive("2" + CrLf);
        Assert.Equal(5, Feedback(12));
    }
}
