/*
 * Server reply to a login, with account id, profile string, outcome code, last save time, device
 * details and Gift list.
 */
using System;
using System.Collections.Generic;
using Network.Core.Packets;
using GameData.Progress;


namespace Network.Puzzle.Packets.Login
{

	/// <summary>
	/// Explicit values 0, 1 and 2 keep the numeric codes fixed even if members are reordered.
	/// </summary>
	public enum LoginResult
	{
		Success = 0,
		NewUser = 1,
		Conflict = 2,
	}

    [Serializable]
    public class LoginResponce : ServerPacket
    {
        public Int32 AccountId { get; set; }
        public String Profile { get; set; }
        public LoginResult Result { get; set; }
        public DateTime LastSave { get; set; }
        public String DeviceId { get; set; }
        public String DeviceName { get; set; }
        /// <summary>
        /// No constructor sets this list, so it stays null until a value is assigned.
        /// </summary>
        public List<Gift> Gifts { get; set; }
    }
}
