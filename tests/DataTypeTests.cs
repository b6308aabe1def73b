/*
 * Checks the network value types against their text and JSON forms. It covers SceneId and PlotRef
 * parsing and round trips, JSONPropertyBag typed getters on missing, null and wrong-typed entries,
 * generated 24-hex-digit ids, comma-separated merchant and name records, FullName comparisons and
 * a few enum values. Each test builds its values or bags directly and asserts exact strings or
 * tuples, so a change to a wire format fails as a string mismatch. The id tests also depend on the
 * counter carrying over between calls in one process.
 */
using System;
using System.Linq;
using System.Collections.Concurrent;
using System.Threading;
using AnimationOrTween;
using Quavolia.Common.Network;
using Quavolia.SotA.Operations;
using ShroudDatabase;
using Xunit;

public class DataTypeTests
{
    /// <summary>
    /// Two 24-hex-digit ids shared by the tests; expected strings below embed them verbatim through
    /// concatenation.
    /// </summary>
    const string A = "5f1e2d3c4b5a697887960a1b";
    const string B = "0123456789abcdef01234567";

    /// <summary>
    /// Only the first slash splits: "town/12/x" gives name "town" and scenario "12/x". No slash
    /// gives a null scenario, a trailing slash gives an empty one, and Serialize must keep that
    /// difference to reproduce the text.
    /// </summary>
    [Theory]
    [InlineData("town", "town", null)]
    [InlineData("town/", "town", "")]
    [InlineData("/", "", "")]
    [InlineData("/12", "", "12")]
    [InlineData("town/12/x", "town", "12/x")]
    public void SceneIdParseSplitsAtFirstSlashAndSerializesBack(string text, string name, string scenario)
    {
        SceneId id = SceneId.Parse(text);

        Assert.Equal((name, scenario), (id.Name, id.Scenario));
        Assert.Equal(text, id.Serialize());
    }

    [Fact]
    public void SceneIdEqualityAndBagGetters()
    {
        // As in the Parse cases, a null and an empty scenario compare unequal; SceneId.Empty also
        // differs from a SceneId with an empty name.
        Assert.True(new SceneId("a") != new SceneId("a", ""));
        Assert.True(SceneId.Empty != new SceneId(""));

        // The bag holds a string, a SceneId, a number and a null, so each getter meets a different
        // stored type: text is parsed, and a stored SceneId comes back equal.
        var bag = new JSONPropertyBag { { "t", "a/b" }, { "id", new SceneId("c") }, { "n", 1.0 }, { "nul", null } };
        Assert.Equal(new SceneId("a", "b"), bag.GetValueAsSceneId("t"));
        Assert.Equal(new SceneId("c"), bag.GetValueAsSceneId("id"));
        // A number under the key is not a miss: TryGet returns true but gives the default SceneId,
        // while an absent key returns false.
        Assert.Equal((true, default(SceneId)), (bag.TryGetValueAsSceneId("n", out SceneId odd), odd));
        Assert.False(bag.TryGetValueAsSceneId("none", out _));
        Assert.Equal((new SceneId("c"), null), (bag.GetValueAsNullableSceneId("id"), bag.GetValueAsNullableSceneId("nul")));
    }

    [Fact]
    public void PlotRefRoundTripsThroughTextAndBag()
    {
        // The scenario is empty rather than null, so the text form keeps the trailing slash,
        // "town/".
        var plot = new PlotRef(new SceneId("town", ""), new PlotId("p7"), new MongoObjectId(A));
        string text = plot.ToString();
        // Serializing and reparsing the bag turns both entries into JSON text; the object form and
        // the string form must both read back as the same PlotRef.
        var back = new JSONPropertyBag(new JSONPropertyBag { { "ref", plot }, { "text", text } }.ToString());

        Assert.Equal("{\"sc\":\"town/\",\"pl\":\"p7\",\"us\":\"" + A + "\"}", text);
        Assert.Equal(plot, PlotRefExt.Parse(text));
        Assert.Equal(plot, PlotRefExt.FromJSON(PlotRefExt.ToJSON(plot)));
        Assert.Equal(plot, back.GetValueAsPlotRef("ref"));
        Assert.Equal(plot, back.GetValueAsPlotRef("text"));
    }

    [Fact]
    public void PlotRefAndPlotIdEqualityAndGetterEdges()
    {
        var plot = new PlotRef(new SceneId("s"), new PlotId("p"), new MongoObjectId(A));
        // A default id makes the refs unequal, so the id part takes part in equality.
        Assert.True(plot != new PlotRef(new SceneId("s"), new PlotId("p"), default));
        // Empty text parses to null, while an empty bag gives a PlotRef of three Empty parts.
        Assert.Null(PlotRefExt.Parse(""));
        Assert.Equal(new PlotRef(SceneId.Empty, PlotId.Empty, MongoObjectId.Empty), PlotRefExt.FromJSON(new JSONPropertyBag()));

        var bag = new JSONPropertyBag("{\"n\":1,\"p\":\"p1\",\"nul\":null,\"ps\":[\"p2\",1]}");
        // A number gives true with a null PlotRef, where the SceneId getter gave a default struct.
        Assert.True(bag.TryGetValueAsPlotRef("n", out PlotRef odd));
        Assert.Null(odd);
        Assert.False(bag.TryGetValueAsPlotRef("none", out _));
        Assert.Equal(new PlotId("p1"), bag.GetValueAsPlotId("p"));
        Assert.True(bag.TryGetValueAsPlotId("n", out _));
        Assert.Null(bag.GetValueAsNullablePlotId("nul"));
        // A non-string array element becomes PlotId.Empty instead of failing the read.
        Assert.Equal(new[] { new PlotId("p2"), PlotId.Empty }, bag.GetValueAsPlotIdArray("ps"));
    }

    [Fact]
    public void GenerateNewIdPacksTimeMachineAndCounter()
    {
        // The first 8 hex digits of each id must parse to Unix seconds between these two readings.
        uint before = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        string[] ids = { MongoObjectId.GenerateNewId().Id, MongoObjectId.GenerateNewId().Id,
                         InventoryId.GenerateNewId().Id, InventoryId.GenerateNewId().Id };
        uint after = (uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds();

        for (int i = 0; i < ids.Length; i++)
        {
            Assert.Matches("^[0-9a-f]{24}$", ids[i]);
            Assert.InRange(Convert.ToUInt32(ids[i].Substring(0, 8), 16), before, after);
            // Digits 8 to 15 must match across both generators, so that part is shared by the two
            // id types.
            Assert.Equal(ids[0].Substring(8, 8), ids[i].Substring(8, 8));
            // The last 8 digits of each second id must be one more than those of the id just
            // before it from the same generator; unchecked lets ffffffff be followed by 00000000.
            if (i % 2 == 1)
                Assert.Equal(unchecked(Convert.ToUInt32(ids[i - 1].Substring(16), 16) + 1), Convert.ToUInt32(ids[i].Substring(16), 16));
        }
    }

    [Fact]
    public void GenerateNewIdOnConcurrentThreadsGivesDistinctIds()
    {
        foreach (Func<string> generate in new Func<string>[] { () => MongoObjectId.GenerateNewId().Id, () => InventoryId.GenerateNewId().Id })
        {
            // Four threads add at once, so the collection must be concurrent; each generator
            // yields 4 × 25000 = 100000 ids, and any duplicate shrinks the Distinct count.
            var ids = new ConcurrentBag<string>();
            var threads = Enumerable.Range(0, 4).Select(t => new Thread(() => { for (int i = 0; i < 25000; i++) ids.Add(generate()); })).ToList();
            threads.ForEach(thread => thread.Start());
            threads.ForEach(thread => thread.Join());

            Assert.Equal(ids.Count, ids.Distinct().Count());
            Assert.All(ids, id => Assert.Matches("^[0-9a-f]{24}$", id));
        }
    }

    [Fact]
    public void ObjectIdGettersReadOneNullableAndArrays()
    {
        MongoObjectId a = new MongoObjectId(A), b = new MongoObjectId(B), empty = MongoObjectId.Empty;
        // The array holds a valid id, a null and a number, so each array getter shows how it maps
        // the two bad entries.
        var bag = new JSONPropertyBag("{\"a\":\"" + A + "\",\"n\":1,\"nul\":null,\"arr\":[\"" + B + "\",null,1]}");

        Assert.Equal(a, bag.GetValueAsMongoObjectId("a"));
        Assert.Equal((true, empty), (bag.TryGetValueAsMongoObjectId("n", out MongoObjectId odd), odd));
        Assert.False(bag.TryGetValueAsMongoObjectId("none", out _));
        Assert.Null(bag.GetValueAsNullableMongoObjectId("nul"));
        // The nullable array getter turns both the null and the number into null, while the plain
        // and InventoryId array getters turn both into Empty.
        Assert.Equal(new MongoObjectId?[] { b, null, null }, bag.GetValueAsNullableMongoObjectIdArray("arr"));
        Assert.Equal(new[] { b, empty, empty }, bag.GetValueAsMongoObjectIdArray("arr"));
        Assert.Equal(new InventoryId(A), bag.GetValueAsInventoryId("a"));
        Assert.Equal(new[] { new InventoryId(B), InventoryId.Empty, InventoryId.Empty }, bag.GetValueAsInventoryIdArray("arr"));
    }

    [Fact]
    public void MerchantItemsEncodeAsCommaTextAndRecordsReadBack()
    {
        var shelf = new MerchantShelfItem { Archetype = "axe", PurchasePrice = 10, RefundPrice = 5, Quantity = 2, HitPoints = 9 };
        var sold = new MerchantTransactionItem { ItemId = new InventoryId(A), Price = 7, Quantity = 3,
            SourceBagId = new MongoObjectId(B), TransactionType = MerchantTransactionType.Purchase, DestroyRefundedItem = true };
        var plain = new MerchantTransactionItem { ItemId = new InventoryId(A), Price = 1 };
        var bag = new JSONPropertyBag { { "s", new[] { shelf } }, { "t", sold }, { "p", plain } };

        // Shelf items join five fields with commas, as in "axe,10,5,2,9". In the transaction
        // record Purchase shows as 1 and the flag as true. The plain item leaves an empty bag-id
        // field, 0 for the type and an empty final field.
        Assert.Equal("{\"s\":[\"axe,10,5,2,9\"],\"t\":\"" + A + ",7,3," + B + ",1,true\",\"p\":\"" + A + ",1,0,,0,\"}", bag.ToString());
        var back = new JSONPropertyBag(bag.ToString());
        Assert.Equal(new[] { shelf }, back.GetValueAsMerchantShelfItemArray("s"));
        Assert.Equal(sold, back.GetValueAsMerchantTransactionItem("t"));
        Assert.Equal(plain, back.GetValueAsMerchantTransactionItem("p"));
    }

    [Fact]
    public void WrongCountOrNonNumericRecordsReadAsDefault()
    {
        // Each entry breaks a record one way. c2 and c4 have two and four fields where a CharName
        // takes three, as the cs entry shows. s has a non-numeric refund, t5 has five fields
        // against six, and t has a non-numeric type.
        var bag = new JSONPropertyBag("{\"c2\":\"a,b\",\"c4\":\"a,b,c,d\",\"s\":\"w,1,x,3,4\"," +
            "\"t5\":\"i,1,2,,0\",\"t\":\"i,1,2,,x,\",\"n\":1,\"cs\":[\"" + A + ",A,B\",\"bad\"]}");

        // Unlike the id getters, a CharName TryGet returns false for a number as well as for a
        // missing key or a wrong field count.
        foreach (string key in new[] { "c2", "c4", "n", "none" })
            Assert.False(bag.TryGetValueAsCharName(key, out _));
        Assert.Equal((false, default(MerchantShelfItem)), (bag.TryGetValueAsMerchantShelfItem("s", out var shelf), shelf));
        Assert.False(bag.TryGetValueAsMerchantTransactionItem("t5", out _));
        Assert.Equal((false, default(MerchantTransactionItem)), (bag.TryGetValueAsMerchantTransactionItem("t", out var item), item));
        // Within an array, a bad record ("bad" has one field) becomes default(CharName) and the
        // rest still read.
        CharName[] names = bag.GetValueAsCharNameArray("cs");
        Assert.Equal((new MongoObjectId(A), "A", "B"), (names[0].CharacterId, names[0].FirstName, names[0].LastName));
        Assert.Equal(default(CharName), names[1]);
    }

    [Fact]
    public void FullNameParsesAndComparesExactlyOrIgnoringCase()
    {
        // Runs of spaces collapse. The first word becomes the first name, and the remaining words,
        // joined by single spaces, become the last name.
        var name = new FullName("  Ann   de Lee ");

        Assert.Equal(("Ann", "de Lee", "Ann de Lee"), (name.FirstName, name.LastName, name.ToString()));
        Assert.Equal(("", "Ann"), (new FullName("Ann").LastName, new FullName("Ann").ToString()));
        // == against a string is case-sensitive. IsEqualCaseInsensitive ignores case and extra
        // spaces, but every word must match.
        Assert.True(name == "Ann de Lee");
        Assert.True("ann de lee" != name);
        Assert.True(name.IsEqualCaseInsensitive("ANN  DE LEE"));
        Assert.False(name.IsEqualCaseInsensitive("Ann Lee"));
        Assert.True(new FullName(null) != new FullName(""));
    }

    [Fact]
    public void ProtocolValuesMatchTheirComments()
    {
        // Pins the numeric values of these enums, so a renumbering fails here; the two subdivide
        // flags must combine to 5.
        Assert.Equal(15, (int)GuildUserPermissions.Leader);
        Assert.Equal(14, (int)PlotUserPermissions.Trustee);
        Assert.Equal(-1, (int)Direction.Reverse);
        Assert.Equal(5, (int)(MessageSubdivideState.Begin | MessageSubdivideState.Complete));
    }
}
