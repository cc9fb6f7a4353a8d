// Does the control system's part: starts the module, then reads standard input line by line.
// "O S" sets OUTPUT_SOURCE[O] to S; any other line is received on FROM_DEVICE$ with CR LF appended.
// The module's signal index of OUTPUT_SOURCE[n] and of OUTPUT_SOURCE_FB[n] is n.
using System;
using System.Collections.Generic;
using Crestron.Logos.SplusObjects;
using UserModule_SOLTABEX;

var module = new UserModuleClass_SOLTABEX("S-1", "1", CrestronStringEncoding.eEncodingASCII);
module.LogosSplusInitialize();
module.LogosSimplSharpInitialize();
module.FunctionMain(null);

List<string> sent = module.m_StringOutputList[0].Sent;
int shownSent = 0;
var shownFeedback = new Dictionary<uint, ushort>();
Show();

string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 2 && uint.TryParse(words[0], out uint output) && ushort.TryParse(words[1], out ushort source))
        module.m_AnalogInputList[output].UshortValue = source;
    else
        module.m_StringInputList[0].Receive(line + "\r\n");
    Show();
}

void Show()
{
    for (; shownSent < sent.Count; shownSent++)
        Console.WriteLine("TO_DEVICE$: " + sent[shownSent].Replace("\r", "\\r").Replace("\n", "\\n"));
    foreach (var (index, feedback) in module.m_AnalogOutputList)
        if (feedback.Value != shownFeedback.GetValueOrDefault(index))
        {
            shownFeedback[index] = feedback.Value;
            Console.WriteLine($"OUTPUT_SOURCE_FB[{index}] = {feedback.Value}");
        }
}
