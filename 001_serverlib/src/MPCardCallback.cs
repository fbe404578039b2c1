/// <summary>
/// Delegates for rating or filtering game cards, rating any object, and animation handlers with or
/// without data.
/// </summary>
public delegate float GameCardRatingDelegate( GameCard gc );
public delegate bool cardSelector( GameCard gc );
public delegate bool GameCardFilterDelegate( GameCard gc );
public delegate float ObjectRatingDelegate( object obj );

public delegate void DelegateAnimEmptyHandler();
public delegate void DelegateAnimHandler( object data );
