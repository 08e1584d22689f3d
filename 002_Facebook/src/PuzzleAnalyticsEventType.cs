/*
 * Analytics event kinds with hand-set, contiguous ids from 0 to 27. Some entries carry notes on
 * alternate event names, or on which tables or visitors the event covers.
 */
using UnityEngine;
using Puzzle;

public enum PuzzleAnalyticsEventType
{
	clientDevice = 0,
	gameStarted = 1,		// || mission_start
	newPlayer = 2,			// || siginup
	itemOrdered = 3,
	transaction = 4,		// || payment
	missionStarted = 5,
	missionAbandoned = 6,
	missionFailed = 7,
	missionCompleted = 8,
	missionResult = 9,
	options = 10,
	productionStarted = 11,
	cakeToVisitor = 12,
	socialConnect = 13,
	invite = 14,
	sendGift = 15,
	sendRequest = 16,
	receiveItem = 17,
	share = 18,
	tableEmpty = 19,		// table 1, table 2, table new
	tableOccupied = 20,		// table 1, table 2, table new
	productViewed = 21,		// Vip satisfied
	uiInteraction = 22,
	levelUp = 23,
	currencyAccrual = 24,
	itemAccrual = 25,
	levelRate = 26,
	bonusSpent = 27,
}
