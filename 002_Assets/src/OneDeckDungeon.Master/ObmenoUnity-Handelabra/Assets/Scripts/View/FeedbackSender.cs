namespace Handelabra.OneDeckDungeon.View
{
	using UnityEngine;
	
    public class FeedbackSender
    {
	}
}
