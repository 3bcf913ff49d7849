/*
 * Tests the packet layer's serialization: cloning a message through Utils.CloneServerMessage,
 * reading JSON text into an UpdatePropertiesCmd and turning its entries into client card objects,
 * and a round trip for every Message type Commands maps. The round trip builds each type by
 * reflection with distinct values from fill, writes it with WrapSerializer, reads it with
 * Commands.DeserializeCustom, writes the result again and compares the two JSON trees, so any
 * field lost or read under a wrong key shows as a difference. The only shared state is the static
 * counter next, which keeps filled values distinct across all types.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using FireSocket.Packets;
using FireSocket.Packets.Incoming;
using Newtonsoft.Json.Linq;
using Oblalin.Model;
using Oblalin.Server;
using SimpleLongJSON;
using Xunit;

public class PacketTests
{
	[Fact]
	public void LocalServerMessageSurvivesCloneServerMessage()
	{
		PropertyCmd land = new ServerProperty("land", "red2", "red", new int[] { 18, 90, 250, 700, 875, 1050 }, 110, 150, 150, 3, false, false, 9).toCmd();
		// name and id are set on the command after toCmd; the copy is checked for these values.
		land.name = "red2";
		land.id = "land23";
		PropertyCmd station = new ServerProperty("station", "train1", "grey", new int[] { 25, 50, 100, 200 }, 100, 0, 0, 0, false, true, 0).toCmd();
		station.name = "train1";
		station.id = "land5";
		// The message is cloned first and timeout is set afterward, so the copy must carry timeout
		// 1000 from the clone, not a constructor default.
		Message data = new UpdatePropertiesCmd(new PlayerPropertiesCmd[] { new PlayerPropertiesCmd(9, new PropertyCmd[] { land }) }, new PropertyCmd[] { station }).clone();
		data.timeout = 1000;

		UpdatePropertiesCmd copy = Utils.CloneServerMessage<Message>(data, "update_properties") as UpdatePropertiesCmd;

		Assert.NotNull(copy);
		Assert.NotSame(data, copy);
		Assert.Equal(1000, copy.timeout);
		Assert.Equal(9, copy.players[0].playerID);
		PropertyCmd copiedLand = copy.players[0].properties[0];
		// Expected values come from the land's constructor arguments: mortage 110, houseCost 150,
		// numHouses 3 and ownerID 9.
		Assert.Equal(new object[] { "land23", "red2", "land", "red", 110, 150, 3, 9 },
					 new object[] { copiedLand.id, copiedLand.name, copiedLand.type, copiedLand.colorID, copiedLand.mortage, copiedLand.houseCost, copiedLand.numHouses, copiedLand.ownerID });
		Assert.Equal(land.rents, copiedLand.rents);
		Assert.True(copy.bankProperties[0].isMortaged);
		Assert.Equal("land5", copy.bankProperties[0].id);
	}

	[Fact]
	public void UpdatePropertiesBecomesTheClientsCards()
	{
		string text = "{\"timeout\":0,\"errorCode\":0,\"players\":[{\"playerID\":-1,\"properties\":["
			+ "{\"id\":\"land39\",\"name\":\"blue2\",\"type\":\"land\",\"colorID\":\"blue\",\"rents\":[50,200,600,1400,1700,2000],"
			+ "\"mortage\":200,\"houseCost\":200,\"hotelCost\":200,\"numHouses\":0,\"hasHotel\":true,\"isMortaged\":false,\"ownerID\":-1,\"isLamp\":false}]}],"
			+ "\"bankProperties\":[{\"id\":\"land12\",\"name\":\"company1\",\"type\":\"company\",\"colorID\":\"grey\",\"rents\":[],"
			+ "\"mortage\":75,\"houseCost\":0,\"hotelCost\":0,\"numHouses\":0,\"hasHotel\":false,\"isMortaged\":true,\"ownerID\":0,\"isLamp\":true},"
			+ "{\"id\":\"land15\",\"name\":\"train2\",\"type\":\"station\",\"colorID\":\"grey\",\"rents\":[25,50,100,200],"
			+ "\"mortage\":100,\"houseCost\":0,\"hotelCost\":0,\"numHouses\":0,\"hasHotel\":false,\"isMortaged\":false,\"ownerID\":0,\"isLamp\":false}]}";

		// The id strings carry the land number: "land39" gives getLandID 39 and "land15" gives 15;
		// the type string decides the card class (land, company, station).
		UpdatePropertiesCmd cmd = (UpdatePropertiesCmd)WrapSerializer.DeserializeCommand("update_properties", true, typeof(UpdatePropertiesCmd), JSON.Parse(text));

		LandVO land = Assert.IsType<LandVO>(cmd.players[0].properties[0].toCardVO());
		Assert.Equal(39, land.getLandID());
		Assert.Equal("blue2", land.name);
		Assert.Equal(-1, land.ownerID);
		Assert.True(land.hasHotel);
		// rents[5] is the sixth and last rent in the JSON, 2000.
		Assert.Equal(2000, land.rents[5]);
		CompanyVO company = Assert.IsType<CompanyVO>(cmd.bankProperties[0].toCardVO());
		Assert.True(company.isLamp);
		Assert.True(company.isMortaged);
		Assert.Equal(75, company.mortage);
		StationVO station = Assert.IsType<StationVO>(cmd.bankProperties[1].toCardVO());
		Assert.Equal(15, station.getLandID());
		Assert.Equal(0, station.ownerID);
	}

	// Every message Commands maps is written as the local server and Bluetooth send it (Json.NET)
	// and read back by Commands; a Deserialize reading a wrong key loses a value. Message.gameType
	// is filled only where a message carries it.
	[Fact]
	public void EveryMappedMessageReadsBackWhatItIsWrittenWith()
	{
		foreach (KeyValuePair<string, Type> pair in Commands.OpCodeToPacketType)
		{
			// facebook_no_online has no class of its own; Commands does not parse welcome and testgame itself
			if (!typeof(Message).IsAssignableFrom(pair.Value) || pair.Key == "facebook_no_online" || pair.Key == "welcome" || pair.Key == "testgame")
				continue;
			object sent = fill(pair.Value);
			JObject written = JObject.Parse(WrapSerializer.Serialize(pair.Value, sent));

			Message read = Commands.DeserializeCustom(pair.Key, JSON.Parse(written.ToString()));
			Assert.IsType(pair.Value, read);
			JObject back = JObject.Parse(WrapSerializer.Serialize(pair.Value, read));
			// DeepEquals compares the two JSON trees; the failure text carries both, so the lost
			// or changed key is visible.
			Assert.True(JToken.DeepEquals(written, back), pair.Key + ": " + written + " read as " + back);
		}
	}

	/// <summary>
	/// Shared by every fill call, so each number and string in a filled message differs from the
	/// others and a value read into the wrong field is detected.
	/// </summary>
	private static int next = 1;

	private static object fill(Type t)
	{
		if (t == typeof(int)) return next++;
		// 10000000000 is beyond the 32-bit int range, so a long written or read as an int would
		// change.
		if (t == typeof(long)) return 10000000000L + next++;
		// The added .5 gives a fractional part, so a float or double passed through an integer
		// would lose it.
		if (t == typeof(float)) return next++ + 0.5f;
		if (t == typeof(double)) return next++ + 0.5;
		if (t == typeof(bool)) return true;
		if (t == typeof(string)) return "s" + next++;
		if (t.IsArray)
		{
			// Arrays get two elements, each filled recursively.
			Array arr = Array.CreateInstance(t.GetElementType(), 2);
			arr.SetValue(fill(t.GetElementType()), 0);
			arr.SetValue(fill(t.GetElementType()), 1);
			return arr;
		}
		// Needs a public parameterless constructor, or CreateInstance throws; nested class-typed
		// members recurse through fill. Read-only properties are skipped, and Message.gameType is
		// left at its default except on GameStartingCmd.
		object o = Activator.CreateInstance(t);
		foreach (PropertyInfo p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance))
			if (p.CanWrite && !(p.DeclaringType == typeof(Message) && p.Name == "gameType" && t != typeof(GameStartingCmd)))
				p.SetValue(o, fill(p.PropertyType));
		foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.Instance))
			f.SetValue(o, fill(f.FieldType));
		return o;
	}
}
