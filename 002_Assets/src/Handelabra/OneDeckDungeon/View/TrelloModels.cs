/*
 * Shapes for the Trello API JSON responses that FeedbackSender deserializes with JsonFx; the
 * property names match the response keys, so they stay lowercase.
 */
namespace Handelabra.OneDeckDungeon.View
{
	public class TrelloMember
	{
		public string id { get; set; }
		
	    public string fullName { get; set; }
	
		public string username { get; set; }
	    
	}
	
	public class TrelloCard
	{
		public string id { get; set; }
		
	    public string url { get; set; }
	    
	}

	public class TrelloLabel
    {
		public string id { get; set; }
		
	    public string name { get; set; }
    }
	
	public class TrelloAttachment
    {
		public string id { get; set; }
		
	    public string name { get; set; }
		
	    public string url { get; set; }		
    }
}
