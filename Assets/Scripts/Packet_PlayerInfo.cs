/*
 * Plain data classes for game messages about players, boss and player hits, scores, game end and
 * emoticons; each derives from one base class, so every packet carries a string header alongside
 * its own public fields.
 */
using UnityEngine;

public class JsonPacketBase
{
	/// <summary>
	/// Every packet type below inherits this field.
	/// </summary>
	public string header;
}

public class Packet_PlayerInfo : JsonPacketBase {
	public int currentHP;
	public string countryCode;
}

public class Packet_LoadingCompelte : JsonPacketBase {
	public string displayPlayerId;
}

public class Packet_StartGame : JsonPacketBase {
	public string displayPlayerId;
}

public class Packet_HitBoss : JsonPacketBase {
	public string displayPlayerId;
	public int damege;
	public int bossHP;
}

public class Packet_PlayerHit : JsonPacketBase {
	public string displayPlayerId;
	public int damege;
	public int playerHP;
}

public class Packet_PlayerScore : JsonPacketBase {
	public string displayPlayerId;
	public int playerScore;
}

public class Packet_EndGame : JsonPacketBase {
	public string displayPlayerId;
	public bool isSuccess;
}

public class Packet_EmoticonChat : JsonPacketBase {
	public int emoticonIndex;
}
