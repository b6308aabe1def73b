/*
 * Checks JSONPropertyBag as a parsed JSON object. It covers the typed getters that read and
 * convert values, the ToString and Serialize writers, and rejection of malformed text with one
 * error log entry. It also covers the SetProperties merges and mapping to and from public members.
 * Round-trip tests parse the ToString output again and require the same text back.
 */
using System;
using System.Collections.Generic;
using Quavolia.Common.Network;
using Quavolia.SotA.Operations;
using UnityEngine;
using Xunit;

public class JsonPropertyBagTests
{
    const string G = "0f8fad5b-d9cb-469f-a165-70867728950e";
    const MerchantTransactionType Buy = MerchantTransactionType.Purchase;

    /// <summary>
    /// Three public fields and one property, so member mapping is checked on both kinds of member.
    /// </summary>
    public class Target
    {
        public string Name;
        public double Level;
        public int Count;
        public int Rank { get; set; }
    }

    [Fact]
    public void TypedGettersReadEachKindOfValue()
    {
        // One key per getter. "c":65 must read as 'A', the character with code 65, and "d" carries
        // +02:00, so 05:04:05 there is 03:04:05 UTC. "ts" reads as 1 day, 2 h, 3 min and 4.5 s.
        var bag = new JSONPropertyBag("{\"i\":42,\"s\":\"hi\",\"t\":true,\"c\":65,\"d\":\"2020-01-02T05:04:05+02:00\"," +
            "\"ts\":\"1.02:03:04.5000000\",\"g\":\"" + G + "\",\"e\":\"Purchase\",\"nul\":null,\"o\":{\"k\":\"v\"}," +
            "\"ai\":[1,2],\"as\":[\"x\"],\"ag\":[\"" + G + "\"],\"ad\":[\"2020-01-02T03:04:05Z\"]}");
        var date = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc);

        Assert.Equal((42, "hi", true, 'A'), (bag.GetValueAsInt32("i"), bag.GetValueAsString("s"), bag.GetValueAsBoolean("t"), bag.GetValueAsChar("c")));
        Assert.Equal((date, new TimeSpan(1, 2, 3, 4, 500), new Guid(G), Buy),
            (bag.GetValueAsDateTime("d"), bag.GetValueAsTimeSpan("ts"), bag.GetValueAsGuid("g"), bag.GetValueAsEnum<MerchantTransactionType>("e")));
        Assert.Equal(DateTimeKind.Utc, bag.GetValueAsDateTime("d").Kind);
        Assert.Null(bag.GetValueAsNullableInt32("nul"));
        Assert.Equal("v", bag.GetValueAsJSONPropertyBag("o").GetValueAsString("k"));
        Assert.Equal(new[] { 1, 2 }, bag.GetValueAsInt32Array("ai"));
        Assert.Equal(new[] { "x" }, bag.GetValueAsStringArray("as"));
        Assert.Equal(new[] { new Guid(G) }, bag.GetValueAsGuidArray("ag"));
        Assert.Equal(new[] { date }, bag.GetValueAsDateTimeArray("ad"));
    }

    [Fact]
    public void BagOfTypedValuesSurvivesToStringAndBack()
    {
        var date = new DateTime(2021, 6, 7, 8, 9, 10, 11, DateTimeKind.Utc);
        var span = new TimeSpan(3, 4, 5, 6, 7);
        // The bag is built from .NET values, so the writer must pick a text form for char,
        // DateTime, TimeSpan, Guid, enum and DataBuffer that the getters accept when parsing it
        // back, negative spans included.
        var bag = new JSONPropertyBag { { "c", 'z' }, { "d", date }, { "ts", span }, { "g", new Guid(G) }, { "e", Buy },
            { "buf", new DataBuffer(new byte[] { 7, 8 }) }, { "bufs", new[] { new DataBuffer(new byte[] { 9 }) } }, { "neg", -span } };

        var back = new JSONPropertyBag(bag.ToString());

        Assert.Equal(bag.ToString(), back.ToString());
        Assert.Equal(('z', date, span, new Guid(G), Buy), (back.GetValueAsChar("c"), back.GetValueAsDateTime("d"),
            back.GetValueAsTimeSpan("ts"), back.GetValueAsGuid("g"), back.GetValueAsEnum<MerchantTransactionType>("e")));
        Assert.Equal(new byte[] { 7, 8 }, back.GetValueAsDataBuffer("buf").ToArray());
        Assert.Equal(new byte[] { 9 }, back.GetValueAsDataBufferArray("bufs")[0].ToArray());
        Assert.Equal(-span, back.GetValueAsTimeSpan("neg"));
    }

    [Fact]
    public void SerializeFillsBufferThatFitsAndRefusesSmallerOne()
    {
        var bag = new JSONPropertyBag("{\"a\":[1,\"b\"],\"c\":{}}");
        string text = bag.ToString();
        var fits = new char[text.Length];

        Assert.True(bag.Serialize(fits, out int length));
        Assert.Equal(text, new string(fits, 0, length));
        // A buffer one char short fails as a whole and reports length 0, not a partial count.
        Assert.False(bag.Serialize(new char[text.Length - 1], out length));
        Assert.Equal(0, length);
    }

    [Theory]
    [InlineData("", 0)]
    [InlineData(" ", 1)]
    [InlineData("{\"a\":{}", 1)]
    [InlineData("{\"a\":1,}", 1)]
    [InlineData("{\"a\":[1,]}", 1)]
    [InlineData("{\"a\":tru}", 1)]
    [InlineData("{\"a\":1.2.3}", 1)]
    [InlineData("{\"a\":\"open}", 1)]
    [InlineData("{\"a\":\"\\x\"}", 1)]
    [InlineData("{} x", 1)]
    [InlineData("[1]", 1)]
    public void InvalidJsonGivesEmptyBagAndOneErrorLine(string text, int errorCount)
    {
        var errors = new List<string>();
        // Registered for this test only and cleared in finally, so logging from other tests is not
        // collected.
        Application.RegisterLogCallbackThreaded((condition, stack, type) => { if (type == LogType.Error) errors.Add(condition); });
        try
        {
            // Any rejected text gives an empty bag. The empty string logs nothing, while a lone
            // space, a missing brace, a trailing comma, a bad literal or number, an open string,
            // an unknown escape, trailing text or a top-level array each log exactly once.
            Assert.Empty(new JSONPropertyBag(text));
            Assert.Equal(errorCount, errors.Count);
            Assert.All(errors, e => Assert.StartsWith("Not valid JSON", e));
        }
        finally
        {
            Application.RegisterLogCallbackThreaded(null);
        }
    }

    [Fact]
    public void EscapesWhitespaceAndNestingDecodeAndEncodeBack()
    {
        var bag = new JSONPropertyBag(" {\n\"e\" : \"\\\"\\\\\\/\\b\\f\\n\\r\\t\\u00E9\\u0001\" ,\t\"n\" : [ [ ] , { } , [ { \"k\" : [ null ] } ] ] } ");

        Assert.Equal("\"\\/\b\f\n\r\t\u00e9\u0001", bag.GetValueAsString("e"));
        Assert.Equal("{\"e\":\"\\\"\\\\/\\b\\f\\n\\r\\t\u00e9\\u0001\",\"n\":[[],{},[{\"k\":[null]}]]}", bag.ToString());
    }

    [Fact]
    public void MissingKeyFailsWhilePresentValuesConvert()
    {
        var bag = new JSONPropertyBag("{\"nul\":null,\"num\":\"12\",\"w\":\"x\",\"o\":\"{\\\"k\\\":1}\"}");

        // Fails for a missing key and for the unparsable "x", but converts the string "12" to 12.
        // A null value counts as found for the nullable form.
        Assert.False(bag.TryGetValueAsInt32("none", out int value));
        Assert.True(bag.TryGetValueAsInt32("num", out value));
        Assert.Equal(12, value);
        Assert.False(bag.TryGetValueAsInt32("w", out _));
        Assert.True(bag.TryGetValueAsNullableInt32("nul", out int? nul));
        Assert.Null(nul);
        // The string under "o" holds object text, which the bag getter parses into a nested bag.
        Assert.Equal(1, bag.GetValueAsJSONPropertyBag("o").GetValueAsInt32("k"));
    }

    [Fact]
    public void SetPropertiesOverwritesRemovesAndMergesNestedBagsOneLevel()
    {
        var bag = new JSONPropertyBag("{\"a\":1,\"b\":2,\"o\":{\"x\":1,\"y\":2,\"d\":{\"p\":1}}}");
        var clone = bag.Clone();

        // A null value removes its key, new keys are added and existing ones overwritten.
        // GetProperties leaves out requested keys that are absent, so "b" does not appear.
        bag.SetProperties(new JSONPropertyBag("{\"a\":3,\"b\":null,\"c\":4}"));
        Assert.Equal("{\"a\":3,\"c\":4}", bag.GetProperties(new[] { "a", "b", "c" }).ToString());
        Assert.Equal("{\"a\":1,\"b\":2}", clone.GetProperties(new[] { "a", "b", "c" }).ToString());

        // Merges one level into nested bags. In "o", x stays, y is removed and z is added, but "d"
        // is replaced whole and so loses "p". The number under "a" is replaced by the incoming
        // bag.
        bag.SetPropertiesWithDepth2(new JSONPropertyBag("{\"o\":{\"y\":null,\"z\":3,\"d\":{\"q\":2}},\"a\":{\"n\":1}}"));
        var o = bag.GetValueAsJSONPropertyBag("o");
        Assert.Equal((1, false, 3), (o.GetValueAsInt32("x"), o.ContainsKey("y"), o.GetValueAsInt32("z")));
        Assert.Equal("{\"q\":2}", o.GetValueAsJSONPropertyBag("d").ToString());
        Assert.Equal("{\"n\":1}", bag.GetValueAsJSONPropertyBag("a").ToString());
    }

    [Fact]
    public void DeserializeToAndConvertFromMapPublicMembers()
    {
        // Level keeps its 3 because the JSON lacks it, and the unknown key Other is ignored.
        var target = new JSONPropertyBag("{\"Name\":\"n\",\"Count\":4,\"Other\":1}").DeserializeTo(new Target { Level = 3 });
        Assert.Equal(("n", 3.0, 4), (target.Name, target.Level, target.Count));

        var bag = JSONPropertyBag.ConvertFrom(new Target { Name = "m", Level = 2, Rank = 5 });
        Assert.Equal(("m", 2.0, 5), (bag.GetValueAsString("Name"), bag.GetValueAsDouble("Level"), bag.GetValueAsInt32("Rank")));
    }
}
