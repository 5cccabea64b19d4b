/*
 * Holds one entry's internal key and its Game Center and OpenFeint identifiers.
 */
using global::System;
using global::System.Collections.Generic;

public class LeaderBoardIdent{
	public string internalIdent;
	public string gameCenterIdent;
	public long openFeintIdent;
}
