/// <summary>
/// One emoticon of the quick chat: its ID (also the name of its sprite, and what the race RPC
/// sends) and the pack it belongs to.
/// </summary>
public class Emoticon
{
	public string emoticonID { get; private set; }
	public int packID { get; private set; }
	
	public Emoticon(string iEmoticonID, int iPackID)
	{
		emoticonID = iEmoticonID;
		packID = iPackID;
	}
}
