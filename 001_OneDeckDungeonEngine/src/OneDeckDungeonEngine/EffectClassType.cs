namespace Handelabra.OneDeckDungeon.Engine 
{
	/// <summary>
	/// An enumeration of every class that inherits from or uses the <see cref="IEffect"/> interface.
	/// </summary>
    public enum EffectClassType
    {
		/// <summary>
		/// Represents functions of a class that cancels future effects.
		/// e.g. AdjustPoisonTokens effect that cancels Remove a Poison Token AFTER Heal Damage
		/// </summary>
        PreventConsequences,

		/// <summary>
		/// Represents all functions of a class that rerolls dice.
		/// </summary>
        RerollDice,

		/// <summary>
		/// Represents all functions of a class that changes a die's value.
		/// </summary>
		AdjustDiceValue,

		/// <summary>
		/// Represents all functions of a class that causes a player to use time
		/// e.g. AdjustChallengeBoxValues, AdjustDamageOnBoss, AdjustPoison, CommendationCard, ExtraTime, and more
		/// </summary>
		SpendTime,

		/// <summary>
		/// Represents all functions of a class that prevents a player from placing dice.
		/// </summary>
		CannotPlaceDice,

		/// <summary>
		/// Represents all functions of a class that allows a player to gain dice.
		/// </summary>
		GainDice,

		/// <summary>
		/// Represents all functions of a class that rolls dice.
		/// </summary>
		RollDice,

		/// <summary>
		/// Represents all functions of a class that allows a player to heal damage.
		/// </summary>
		HealDamage,

		/// <summary>
		/// Represents all functions of a class that allows a character to avoid damage (on the boss) and consequences.
		/// </summary>
		Invisibility,

		/// <summary>
		/// Represents all functions of a class that allows a player to change dice values.
		/// </summary>
		ChangeDice,

		/// <summary>
		/// Represents all functions of a class that allows a player to put dice back in the general supply.
		/// </summary>
		DiscardDice,

		/// <summary>
		/// Represents all functions of a class that allows a player to place dice in a challenge box
		/// </summary>
		PlaceDice,

		/// <summary>
		/// Represents all functions of a class that sets the value of a challenge box. 
		/// e.g. PlaguedWarlock, PoisonTrap
		/// Note: does not set (override) heroically converted dice.
		/// </summary>
		SetChallengeBoxValue,

		/// <summary>
		/// Represents all functions of a class that changes the rate at which dice can be heroically converted.
		/// e.g. Baffled, Cowardice, Sword of Law, Queen Bee
		/// </summary>
		SetHeroicDieConversionRate,

		/// <summary>
		/// Represents all functions of a class that discards loot instead of allowing a player to choose among the options.
		/// e.g. Antidote, Flintlock, Sword of Law
		/// </summary>
		DiscardInsteadOfLooting,

		/// <summary>
		/// Represents all functions of a class that converts an item into experience points.
		/// e.g. Anduril - First Rule, Dragon's Hoard
		/// </summary>
		ConvertItemToExperiencePoints,

		/// <summary>
		/// Represents all functions of a class that deals damage to a specific character. (Monsters typically "hit")
		/// </summary>
		TakeDamage,

		/// <summary>
		/// Represents all functions of a class that discards dice then gains the number discarded.
		/// e.g. Energized, Recover
		/// </summary>
		DiscardDiceGainThatManyDice,

		/// <summary>
		/// Represents all functions of a class that gains dice and changes their values.
		/// e.g. DeathsCalling, StoryTeller
		/// </summary>
		GainAndChangeDice,

		/// <summary>
		/// Represents all functions of a class that adds a door to the dungeon
		/// (used for Monster Ambush).
		/// </summary>
		AddDoorToDungeon,

		/// <summary>
		/// Represents all functions of a class that removes damage from the boss, and always exceeds the maximum damage a die can do
		/// (used for Cloak of Shadows).
		/// </summary>
		RemoveBossDamage,

		/// <summary>
		/// Represents all functions of a class that add or remove consequences
		/// e.g. Broken weapon and more
		/// </summary>
		AddConsequences,

		/// <summary>
		/// Represents all functions of a class that modifies marker cards or challenge boxes from red to blue.
		/// e.g. Backstab
		/// </summary>
		ModifyChallengeBoxes,

		/// <summary>
		/// Represents all functions of a class that set the limit that a player can explore.
		/// e.g. Gust of Wind, Impending Doom
		/// </summary>
		SetExploreLimit,

		/// <summary>
		/// Represents all functions of a class that deals damage to the boss.
		/// </summary>
		DealDamage,

		/// <summary>
		/// Represents all functions of a class that increases the number of skill items a player is allowed to keep
		/// e.g. Elven Bow, Hermit
		/// </summary>
		ExtraSkillItem,

		/// <summary>
		/// Represents all functions of a class that ignores and takes no time that would be spent.
		/// e.g. Gem of Opportunity "Ignore the next time you would take time."
		/// </summary>
		IgnoreTime,

		/// <summary>
		/// Represents all functions of a class that gains dice from a discard pile and changes their values.
		/// e.g. Resurrection Ritual
		/// </summary>
		GainDiceByPayment,

		/// <summary>
		/// Represents all functions of a class that changes the value of a die that is in a discard pile.
		/// e.g. Rue, Evil Presence, Secret Exchange
		/// </summary>
		AdjustDiceValueByPayment,

		/// <summary>
		/// Represents all functions of a class that swaps the values of two dice.
		/// e.g. Memory Echo
		/// </summary>
		SwapDiceValues,

		/// <summary>
		/// Represents all functions of a class that ignore damage splitting when a character disapearrs or is defeated.
		/// e.g. Avatar, Cowardice, Disciple, Treatment
		/// </summary>
		IgnoreDamageSplitting,

		/// <summary>
		/// Represents all functions of a class that exiles dice. 
		/// e.g. Book of Secrets, Cost
		/// </summary>
		ExileDice,

		/// <summary>
		/// Represents all functions of a class that change the armor of a challegen box.
		/// e.g. Dragon's Hoard, Walls of Valor
		/// </summary>
		SetChallengeBoxArmor,

		/// <summary>
		/// Represents all functions of a class that change the face of a challenge box
		/// e.g. Bedevil, Mind Trap, White Wizard
		/// </summary>
		SetChallengeBoxDieType,

		/// <summary>
		/// Represents all functions of a class that causes the team to skip the next state
		/// e.g Distraction
		/// </summary>
		SkipState,

		/// <summary>
		/// Represents all functions of a class that adjust the number of poison tokens. 
		/// e.g. MagicalPotion, ManaPractice,PoisonTrap.
		/// </summary>
		AdjustPoisonTokens,

		/// <summary>
		/// Represents all functions of a class that convert a status into a permanent protection for the rest of the game.
		/// e.g. Parry, Resistance 
		/// </summary>
		ConvertPoison,

		/// <summary>
		/// Represents all functions of a class that prevents a player from rerolling dice.
		/// </summary>
		CannotRerollDice,

		/// <summary>
		/// Represents all functions of a class that prevents a player from increasing dice.
		/// </summary>
		CannotIncreaseDice,

		/// <summary>
		/// Represents all functions of a class that set the value of challenge boxes
		/// e.g. AllSeeingEye, RockGolem 
		/// </summary>
		AdjustChallengeBoxValues,

		/// <summary>
		/// Represents the function of a class that automatically uses a skill.
		/// e.g. Hidden Guardian, Orc Shaman
		/// </summary>
		UseSkill,

		/// <summary>
		/// Represents all functions of a class that allows a player to succeed on rolling a dice to resist poison
		/// </summary>
		SucceedResistPoison,

		/// <summary>
		/// Represents all functions of a class that discards encounter cards
		/// e.g. CloakOfShadows, Haunt 
		/// </summary>
		DiscardEncounterCard,

		/// <summary>
		/// Represents all functions of a class that sets the number of time a peril option takes
		/// </summary>
		SetPerilOptionCost,

		/// <summary>
		/// Represents all functions of a class that discards doors
		/// </summary>
		DiscardDoor,

		/// <summary>
		/// Represents all functions of a class that prevents the stairs tokens from causing damage
		/// e.g. cards with the Elf keyword
		/// </summary>
		PreventStairsDamage,

		/// <summary>
		/// Represents all functions of a class that sets the number of dice a challenge box allows for
		/// </summary>
		SetChallengeBoxCapacity,

		/// <summary>
		/// Represents all functions of a class that stops tokens from being removed
		/// </summary>
		DoNotRemovePoisonToken,

		/// <summary>
		/// Represents one funciton of a class that exiles all poison tokens.
		/// </summary>
		ExilePoisonTokens,

		/// <summary>
		/// Represents all functions of a class that allows a player to gather half of the dice.
		/// </summary>
		GatherHalfDice,

		/// <summary>
		/// Represents all functions of a class that allows a player to replace a skill with another
		/// </summary>
		ReplaceSkill,
    }
}
