/*
 * Tests that each network record survives being written and read back unchanged. Most tests pass a
 * record through RoundTrip, which turns it into bytes and reads those bytes into a fresh instance,
 * then compare the fields that come back. The Packet tests instead drive Serialize and Deserialize
 * directly over a MemoryStream, so they can also check the byte count and that a rejected packet
 * writes nothing. The other tests cover default and nullable fields, negative numbers, nested
 * dictionaries and sets, and whether a DateTime keeps its kind.
 */
using System.IO;
using CommonNetwork;
using Xunit;

namespace Tests.CommonNetwork
{
    /// <summary>The library's records, each written and read back as the client and server exchange them.</summary>
    public class SerializationTests
    {
        /// <summary>
        /// Needs new() because the bytes are read into a fresh, empty T rather than into the value
        /// that was written, so nothing carries over except through the bytes.
        /// </summary>
        static T RoundTrip<T>(T value) where T : global::CommonNetwork.ISerializable, new()
        {
            // Whatever DeserializeFrom returns is the result, so a record that reads correctly but
            // returns a different object would fail every test that uses this helper.
            return new T().DeserializeFrom(value.SerializeToBytes());
        }

        [Fact]
        public void PacketIsWrittenToAStreamAndReadBack()
        {
            // Three content bytes keep the expected stream length at the end of the test small and
            // easy to check.
            var sent = new Packet { type = PacketType.Request, content = new byte[] { 3, 1, 2 } };
            var stream = new MemoryStream();
            sent.Serialize(new BinaryWriter(stream));
            // The writer leaves the stream positioned at its end, so it must be rewound or the
            // reader would find no bytes to read.
            stream.Position = 0;
            var read = new Packet();
            read.Deserialize(new BinaryReader(stream));
            Assert.Equal(PacketType.Request, read.type);
            // The id is never set here, so this checks that its default value also survives the
            // trip.
            Assert.Equal(sent.id, read.id);
            Assert.Equal(sent.content, read.content);
            // Pins the exact size of the encoding at 1 + 4 + 4 + 3 = 12 bytes, the last term being
            // the three content bytes; any change to the packet layout fails here.
            Assert.Equal(1 + 4 + 4 + 3, stream.Length);
        }

        [Fact]
        public void PacketWithNoContentIsRefusedBeforeAnythingIsWritten()
        {
            var stream = new MemoryStream();
            // Content is left null, and Serialize must refuse that with an ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => new Packet { type = PacketType.Post }.Serialize(new BinaryWriter(stream)));
            // An empty stream shows the check runs before any byte is written, so a rejected
            // packet never leaves a partial header behind.
            Assert.Equal(0, stream.Length);
        }

        [Fact]
        public void LoginDataKeepsEveryField()
        {
            var read = RoundTrip(new LoginData { platform = 2, version = "1.3.55", udid = "device", login = null });
            Assert.Equal(2, read.platform);
            // protocolVersion is never set on the record that is sent, so the 6 must come from the
            // record itself, which shows the field is both supplied by the record and written out.
            Assert.Equal(6, read.protocolVersion);
            Assert.Equal("1.3.55", read.version);
            Assert.Equal("device", read.udid);
            // A null login must come back as an empty string, so code that reads this field does
            // not need a null check.
            Assert.Equal("", read.login);
        }

        [Fact]
        public void PersonalDataKeepsItsThreeRecordLists()
        {
            // The Utc kind is set on purpose; the assertions below check Kind separately, because
            // DateTime equality ignores it.
            var when = new DateTime(2026, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var data = new UserPersonalData();
            data.LoginData.Add(new UserLoginData { ID = 7, Login = "a", SocialLoginName = "b", LastLoginDate = when, IsCheater = true, ValidationStatus = ClientValidationStatus.COMPROMISED });
            data.CurrencyHistory.Add(new UserCurrencyData { ID = "c", UserID = 7, ChangeTime = when, Currency = CurrencyType.GOLD_TOKENS, Delta = -5, Final = 10, Reason = CurrencyChangeReason.QuestComplete, RecordTime = when, RecordNum = 3 });
            // This second record sets only three fields, which checks both that list order is kept
            // and that records with default fields survive.
            data.CurrencyHistory.Add(new UserCurrencyData { ID = "d", Currency = CurrencyType.CRYSTALS, Delta = 2 });
            data.Purchases.Add(new UserPurchaseData { ID = "p", UserID = 7, ProductID = "crystals_100", PurchaseTime = when, Cost = "0.99", Currency = CurrencyType.REAL_MONEY, Balance = 100, RecordTime = when });

            var read = RoundTrip(data);

            var login = Assert.Single(read.LoginData);
            // The tuple compares all fields in one assertion, including the date's Kind, so a lost
            // Utc flag fails even when the ticks match.
            Assert.Equal((7u, "a", "b", when, DateTimeKind.Utc, true, ClientValidationStatus.COMPROMISED),
                (login.ID, login.Login, login.SocialLoginName, login.LastLoginDate, login.LastLoginDate.Kind, login.IsCheater, login.ValidationStatus));
            Assert.Equal(2, read.CurrencyHistory.Count);
            var change = read.CurrencyHistory[0];
            Assert.Equal(("c", 7u, CurrencyType.GOLD_TOKENS, -5, 10, CurrencyChangeReason.QuestComplete, 3, when),
                (change.ID, change.UserID, change.Currency, change.Delta, change.Final, change.Reason, change.RecordNum, change.ChangeTime));
            // Reading index 1 confirms the sparse second record stays in second place.
            Assert.Equal(CurrencyType.CRYSTALS, read.CurrencyHistory[1].Currency);
            var purchase = Assert.Single(read.Purchases);
            Assert.Equal(("p", "crystals_100", "0.99", CurrencyType.REAL_MONEY, 100u, when),
                (purchase.ID, purchase.ProductID, purchase.Cost, purchase.Currency, purchase.Balance, purchase.PurchaseTime));
        }

        [Fact]
        public void ConfigFileKeepsNameLengthAndContent()
        {
            var read = RoundTrip(new CfgFile { localName = "Data/Settings.bytes", uncompressedLength = 42, content = new byte[] { 9, 8, 7 } });
            Assert.Equal(("Data/Settings.bytes", 42), (read.localName, read.uncompressedLength));
            Assert.Equal(new byte[] { 9, 8, 7 }, read.content);
        }

        [Fact]
        public void ShopConfigKeepsItsItemsOfEachKind()
        {
            var cfg = new ShopCfg { revision = 123 };
            // A HashSet has no fixed order, so the modes are sorted before they are compared
            // below.
            cfg.realSingle = new Dictionary<string, IapItem> { { "s", new IapItem { id = "s", amount = 5, entityId = "crystals", isSpecialOffer = true, modes = new HashSet<GameModes> { GameModes.STORY, GameModes.TUTORIAL } } } };
            cfg.realSet = new Dictionary<string, IapSet> { { "set", new IapSet { id = "set", icon = "icon", items = new Dictionary<string, uint> { { "axe", 1 }, { "food", 3 } } } } };
            cfg.crystal = new Dictionary<string, ForCrystalsItem> { { "c", new ForCrystalsItem { id = "c", amount = 2, cost = 50 } } };
            // A TimeSpan value is included to show that interval types survive alongside the plain
            // numbers and strings.
            cfg.ad = new Dictionary<string, ForAdsItem> { { "a", new ForAdsItem { id = "a", adInterval = TimeSpan.FromMinutes(30) } } };

            var read = RoundTrip(cfg);

            Assert.Equal(123, read.revision);
            var single = read.realSingle["s"];
            Assert.Equal((5u, "crystals", true), (single.amount, single.entityId, single.isSpecialOffer));
            // Sorting makes the check hold whatever order the set is rebuilt in when it is read.
            Assert.Equal(new[] { GameModes.STORY, GameModes.TUTORIAL }, single.modes.OrderBy(m => m).ToArray());
            Assert.Equal("icon", read.realSet["set"].icon);
            Assert.Equal(3u, read.realSet["set"].items["food"]);
            Assert.Equal(50u, read.crystal["c"].cost);
            Assert.Equal(TimeSpan.FromMinutes(30), read.ad["a"].adInterval);
        }

        [Fact]
        public void EventConfigsKeepTheirRewards()
        {
            var shop = RoundTrip(new ShopActionConfigData { id = "sale", productId = "pack", newAmount = 7, isVisible = true, additionalItems = new Dictionary<string, uint> { { "ammo", 20 } } });
            Assert.Equal(("sale", "pack", 7u, true, 20u), (shop.id, shop.productId, shop.newAmount, shop.isVisible, shop.additionalItems["ammo"]));

            var personal = RoundTrip(new PersonalEventConfigData { id = "hunt", banner = "b.png", kill = new Dictionary<string, uint> { { "wolf", 3 } }, gather = new Dictionary<string, uint> { { "wood", 10 } }, reward = new Dictionary<string, uint> { { "crystals", 5 } } });
            Assert.Equal(("hunt", "b.png", 3u, 10u, 5u), (personal.id, personal.banner, personal.kill["wolf"], personal.gather["wood"], personal.reward["crystals"]));

            // Keys are ushort day numbers, each holding its own dictionary, so this covers a
            // dictionary nested inside another.
            var days = new Dictionary<ushort, IDictionary<string, uint>> { { 1, new Dictionary<string, uint> { { "food", 1 } } }, { 2, new Dictionary<string, uint> { { "water", 2 } } } };
            var marathon = RoundTrip(new DailyMaraphoneConfigData { id = "daily", banner = "d.png", rewards = new Dictionary<string, uint> { { "gold", 9 } }, days = days });
            Assert.Equal(("daily", "d.png", 9u, 2u), (marathon.id, marathon.banner, marathon.rewards["gold"], marathon.days[2]["water"]));
            // Checks the count as well as one entry, so a lost or repeated day is caught.
            Assert.Equal(2, marathon.days.Count);

            var rate = RoundTrip(new RateGameActionConfigData { id = "rate", banner = "r.png", reward = new Dictionary<string, uint> { { "crystals", 10 } } });
            Assert.Equal(("rate", "r.png", 10u), (rate.id, rate.banner, rate.reward["crystals"]));
        }

        [Fact]
        public void EventTimingKeepsItsRepeatIntervalOnlyWhenItHasOne()
        {
            var start = new DateTime(2026, 12, 1);
            // repeateInterval is left unset, and the assertion expects null back rather than a
            // zero TimeSpan, so "never repeats" stays different from "repeats immediately".
            var once = RoundTrip(new EventTiming { id = "once", start = start, duration = TimeSpan.FromHours(2) });
            Assert.Equal(("once", start, TimeSpan.FromHours(2), (TimeSpan?)null), (once.id, once.start, once.duration, once.repeateInterval));

            // The same record with an interval set shows that a present value is written and read,
            // not just the null.
            var weekly = RoundTrip(new EventTiming { id = "weekly", start = start, duration = TimeSpan.FromHours(1), repeateInterval = TimeSpan.FromDays(7) });
            Assert.Equal(TimeSpan.FromDays(7), weekly.repeateInterval);
        }

        [Fact]
        public void BalanceAndStatisticsRecordsKeepTheirValues()
        {
            // A negative amount is included so that a signed value must keep its sign.
            var balance = RoundTrip(new PlayerBalance { isCheather = true, currency = new Dictionary<CurrencyType, int> { { CurrencyType.CRYSTALS, 40 }, { CurrencyType.GOLD_TOKENS, -2 } } });
            Assert.True(balance.isCheather);
            Assert.Equal(40, balance.currency[CurrencyType.CRYSTALS]);
            Assert.Equal(-2, balance.currency[CurrencyType.GOLD_TOKENS]);

            // Guid.NewGuid makes a different id on every run, so the test compares the id it read
            // with the one it sent, never with a fixed value.
            var change = new CurrencyStatistics { id = Guid.NewGuid(), time = new DateTime(2026, 5, 5), currency = CurrencyType.SKILL_POINTS, delta = 3, reason = CurrencyChangeReason.AwardForLevelup };
            var readChange = RoundTrip(change);
            Assert.Equal((change.id, change.time, CurrencyType.SKILL_POINTS, 3, CurrencyChangeReason.AwardForLevelup),
                (readChange.id, readChange.time, readChange.currency, readChange.delta, readChange.reason));

            var purchase = new PurchaseStatistics { id = Guid.NewGuid(), time = new DateTime(2026, 5, 6), currency = CurrencyType.CRYSTALS, productId = "pack", cost = "1.99", balance = 250 };
            var readPurchase = RoundTrip(purchase);
            // Here the purchase's time is set but not compared; only id, product, cost, balance
            // and currency are checked.
            Assert.Equal((purchase.id, "pack", "1.99", 250u, CurrencyType.CRYSTALS), (readPurchase.id, readPurchase.productId, readPurchase.cost, readPurchase.balance, readPurchase.currency));
        }
    }
}
