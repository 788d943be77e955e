/*
 * Holds a chapter map's node views, chest views, arrow and hand as plain fields, so other UI code
 * can index the nodes by position.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIDungeonChapter_Map : MonoBehaviour
{
	public List<UIDungeonChapterNode_Base> Nodes = new List<UIDungeonChapterNode_Base>();
	public List<UIDungeonChapterChest> Chests = new List<UIDungeonChapterChest>();
	public GameObject Arrow;
	public UIQueryDungeonsHand Hand;
}
