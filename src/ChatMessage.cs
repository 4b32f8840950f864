using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// One line of a chat with a friend: who sent it, what it says and when.
/// </summary>
public class ChatMessage
{
	public string sender { get; private set; }
	public string chatMessageText { get; private set; }
	public DateTime chatMessageTime { get; private set; }
	
	public ChatMessage(string iSender, string iChatMessageText, DateTime iChatMessageTime)
	{
		sender = iSender;
		chatMessageText = iChatMessageText;
		chatMessageTime = iChatMessageTime;
	}
	
	/// <summary>
	/// Reads a message as the chat save holds it: sender, text and time.
	/// </summary>
	public ChatMessage(Dictionary<string, object> iMessageData)
	{
		sender = iMessageData["sender"].ToString();
		chatMessageText = iMessageData["text"].ToString();
		chatMessageTime = DateTime.Parse(iMessageData["time"].ToString(), CultureInfo.InvariantCulture);
	}
	
	/// <summary>
	/// The message as the chat save holds it.
	/// </summary>
	public Dictionary<string, object> GetSaveData()
	{
		Dictionary<string, object> messageData = new Dictionary<string, object>();
		messageData["sender"] = sender;
		messageData["text"] = chatMessageText;
		messageData["time"] = chatMessageTime.ToString("o", CultureInfo.InvariantCulture);
		return messageData;
	}
}
