/*
 * Drives the on-screen side of a two-player card game in Unity. A GameState calls back through
 * IAppUi when player values change and cards move, and each callback becomes queued animations,
 * sounds, log entries and scroller refreshes. Animations wait in mAnimList and are played one at a
 * time from Update, and nested BeginAnim/CommitAnim pairs gather several callbacks into one
 * SeqAnim. Input goes through a stack of InputHandler objects whose top entry gets GUI, update and
 * click events, while PlayCard and HandleNextInputCard collect the card-ability answers a play
 * needs before handing them to the game. The static Start_EventHandler, set by the StartNew/Load
 * methods before the scene starts, is picked up in Start and runs the match; online games also
 * poll for updates and replay network messages.
 */
using UnityEngine;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using NarayanaGames.Common.Serializing;
using Launchie;
using UnityEngine.UI;
using UnityEngine.Analytics;

/// <summary>
/// Implements IAppUi, so the game model reaches the display through the interface methods here;
/// other scripts locate this scene component through Find().
/// </summary>
public class AppUi : MonoBehaviour, IAppUi
{
   /// <summary>
   /// Card whose play is waiting for ability answers, or null when no play is pending;
   /// HandleNextInputCard reads it together with mInputCardMode, and CancelPlayCard clears it.
   /// </summary>
   public GameCard mInputCard;
   public SaveTransform mInputCardPos;
   public PlayCardMode mInputCardMode;

   /// <summary>
   /// Pre-inputs still to be answered for mInputCard, in the order PlayCard_InputCardAbility walked
   /// the ability tree; HandleNextInputCard always presents index 0 and removes it once answered.
   /// </summary>
   private List<CardAbilityPreInput> mInputCardPreinputsRequired = new List<CardAbilityPreInput>();
   /// <summary>
   /// Answers gathered so far, keyed by the ability that asked, and passed whole to game.PlayCard;
   /// Dictionary.Add throws on a duplicate key, so one ability object can be answered once per
   /// play.
   /// </summary>
   private Dictionary<CardAbility, List<CardAbilityInput>> mInputCardInputs = new Dictionary<CardAbility, List<CardAbilityInput>>();

   /// <summary>
   /// Board anchors where index 0 is the local player and 1 the remote player, as chosen in
   /// GetDeckTransform and GetDiscardTransform; InitLocations fills them from named locations.
   /// </summary>
   private SaveTransform[] mDeckLocs = new SaveTransform[2];
   private SaveTransform[] mDiscardLocs = new SaveTransform[2];
   /// <summary>
   /// One anchor per center row slot, indexed by a card's LocIdx in CardMoved and by row position
   /// in ResetEntireUiCoroutine.
   /// </summary>
   private SaveTransform[] mCenterLocs = new SaveTransform[5];
   private SaveTransform[] mDrawLoc = new SaveTransform[2];
   private SaveTransform[] mPlayerLocs = new SaveTransform[2];
   public AnimationSpeeds cardTweenSpeeds;

   public DcIndicatorScript dcIndicator;

   /// <summary>
   /// Layer bit mask for MouseZone's raycast, built in Start; for example, if that layer were index
   /// 8 the mask would be 1 &lt;&lt; 8 = 256.
   /// </summary>
   private int mMouseZoneMask;

   /// <summary>
   /// Set by the static start methods before this scene runs; Start copies it into mEventHandler
   /// and calls StartGame, and when it is still null Start first chooses a saved game or a new
   /// vs-AI game.
   /// </summary>
   public static BattleBoardEventHandler Start_EventHandler = null;
   public BattleBoardEventHandler mEventHandler = null;

   /// <summary>
   /// Stack with its top at index 0: pushes insert at the front and pops remove from the front.
   /// TopInputHandler reads index 0 with no check, so Start pushes a NullInputHandler before
   /// anything else needs it.
   /// </summary>
   private List<InputHandler> mInputHandlers = new List<InputHandler>();
   /// <summary>
   /// Pending animations played strictly in order; ProcessAnimation only advances the head, so
   /// IsAnimating stays true until every queued item, including ones queued meanwhile, has ended.
   /// </summary>
   public List<ICardAnim> mAnimList = new List<ICardAnim>();

   public string defaultLevel = "levels/level1";

   public GameObject cardFab;

   private SaveTransform mZoomLoc;
   private SaveTransform mExplorerLoc;
   private SaveTransform mMainDeckLoc;
   private SaveTransform mHoverLoc;
   private SaveTransform mEventLoc;

   public AchievementButton achievementButton;
   public ScrollerManager handScroller;
   public ScrollerManager oppHandScroller;
   public ScrollerManager playedScroller;
   public ScrollerManager baseScroller;
   public ScrollerManager oppBaseScroller;
   public DiscardPlane discardPlane;
   public PlayerClick OppPlayerScript;
   public PlayerClick LocalPlayerScript;
   public ScoreFlash defFlash;
   public ScoreFlash msgFlash;
   public GUISkin guiSkin;
   public GUIStyle cardMsgStyle;
   public GUIStyle msgStyle;
   public CardMenuSystem cardMenuSystem;
   public GameMenu gameMenu;
   public GameObject endGameWinPrefab;
   public TextMesh deck0Count;
   public TextMesh deck1Count;
   public TextMesh tradeCounter;
   public TextMesh combatCounter;
   public GuiButton PlayAllBtn;

   /// <summary>
   /// Open grouping sequence while the BeginAnim depth is above zero; AddAnim sends new animations
   /// into it instead of mAnimList.
   /// </summary>
   SeqAnim mSeqAnim;
   /// <summary>
   /// Head animation that has already been started, so Start() runs once per animation even though
   /// ProcessAnimation looks at the head every frame.
   /// </summary>
   ICardAnim mStartedAnim;
   int mSeqAnimDepth;
   /// <summary>
   /// Time at which OnlineNextGameUpdate next polls the game list; -1 turns polling off until
   /// ScheduleCheckNextGame sets a new time.
   /// </summary>
   public float mNextCheckGameTime = -1f;

   GamePlayerEffect mHandlingEffect;

   NarayanaGames.ScoreFlashComponent.ScoreMessage mPrevMsg = null;

   /// <summary>
   /// Fetch of the current online game in progress; non-null means a request is pending, and
   /// OnlineUpdates consumes and clears it on completion.
   /// </summary>
   FetchGameInfo mFetchGameInfo;
   /// <summary>
   /// Pending game-list request started by OnlineNextGameUpdate and read back there once done.
   /// </summary>
   WWW mCheckNextGameWww;

   GuiSetup mGuiSetup = new GuiSetup();

   public static string ReturnLevel = null;

   void IAppUi.BeginSeq()
   {
      // Interface hook for grouping: the model brackets a batch of changes with
      // BeginSeq/CommitSeq, and the batch becomes one SeqAnim with a 0.05 interval unless a group
      // is already open.
      BeginAnim(0.05f);
   }

   void IAppUi.CommitSeq()
   {
      CommitAnim();
   }

   /// <summary>
   /// Turns one changed player variable into queued UI work. old is the value before the change and
   /// the player already holds the new value, so diff = new - old (for example, trade 2 to 5 gives
   /// +3).
   /// </summary>
   void IAppUi.PlayerVarChanged(GamePlayer pl, PlayerVar pv, int old, GameContext ctx)
   {
      int diff = 0;
      string name = string.Empty;
      Color messageColor = Color.white;

      switch(pv)
      {
      case PlayerVar.Trade:
         // Sound plays only on an increase; spending trade or combat updates the counter without
         // it.
         if(old < pl.trade)
         {
            AddAnim(new DelegateAnim( () => {SoundManager.Play("add-trade");} ));
         }
         diff = pl.trade - old;
         name = "Trade";
         messageColor = Color.yellow;
         SetTradeCounter(pl.trade);
         break;
      case PlayerVar.Combat:
         if(old < pl.combat)
         {
            AddAnim(new DelegateAnim( () => {SoundManager.Play("add-combat");} ));
         }
         diff = pl.combat - old;
         name = "Combat";
         messageColor = Color.red;
         SetCombatCounter(pl.combat);
         break;
      case PlayerVar.Authority:
         // Authority is shown on the player's avatar, so the local or the opponent PlayerClick is
         // chosen by comparing with game.localPlayer.
         PlayerClick cl = pl == game.localPlayer ? LocalPlayerScript : OppPlayerScript;
         if(old < pl.authority)
         {
            // The avatar number is set inside the queued delegate, so it changes when this
            // animation plays rather than when the model changed.
            AddAnim(new DelegateAnim( () => 
                   {
                   cl.SetAuthority(pl.authority);
                   SoundManager.Play("add-authority");
                   } ));
            AddAnim(new ScoreFlashAnim(
               defFlash, 
               cl.gameObject, 
               "+" + (pl.authority - old) + " Authority",
               cardMsgGuiStyle(Color.green)));
         }
         else
         {
            // Negative for a loss; for example, old 50 and new 42 give -8, which is logged as an
            // attack for 8.
            int authorityDiff = pl.authority - old;
            GameLogScript.LogEntry(string.Format ("Attacked {0} for {1} (New Authority:{2})", pl.name, -authorityDiff, pl.authority));
            // Losses of 10 or more (for example 50 to 38, diff -12) get the big detonation, a
            // camera shake and a message at 1.5 times the size.
            if(authorityDiff <= -10)
            {
               // Own Begin/Commit pair so the explosion and its flash form one group; if a group
               // is already open this only nests into it.
               BeginAnim(0);
               AddAnim(new DelegateAnim(() => 
                      {
                      SoundManager.Play("detonate");
                      cl.BigDetonate();
                      ShakeCamera();
                      cl.SetAuthority(pl.authority);
                      }));
               AddAnim(new ScoreFlashAnim(
                  defFlash, cl.gameObject,
                  authorityDiff + " Authority",
                  cardMsgGuiStyle (Color.red, 1.5f)));
               CommitAnim();
            }
            else
            {
               BeginAnim(0);
               AddAnim(new DelegateAnim(() => 
                      {
                      SoundManager.Play("detonate");
                      cl.Detonate();
                      cl.SetAuthority(pl.authority);
                      }));
               AddAnim(new ScoreFlashAnim(
                  defFlash, cl.gameObject,
                  authorityDiff + " Authority",
                  cardMsgGuiStyle (Color.red)));
               CommitAnim();
            }
         }
         diff = pl.authority - old;
         name = "Authority";
         messageColor = Color.green;
         break;
      // Only shows a message, and the return skips the per-card flash below.
      case PlayerVar.DiscardAtStart:
         if(pl.discardAtStart > 0)
         {
            ShowMessage(pl.name + " is discarding " + pl.discardAtStart);
         }
         return;
      }

      // A per-card flash appears only when a card caused the change and the value really moved; an
      // ally ability adding 3 combat, for example, shows "Ally: +3 Combat" in red over that card.
      if(ctx != null && ctx.card != null && diff != 0)
      {
         string prepend = string.Empty;
         if(ctx.source == "ally")
            prepend = "Ally: ";
         else if(ctx.source == "scrap")
            prepend = "Scrap: ";
         
         string msg = prepend + (diff > 0 ? "+" : string.Empty) + diff + " " + name;
         AddAnim(new ScoreFlashAnim(defFlash, ctx.card.gameObject, msg, cardMsgGuiStyle(messageColor)));
      }
   }

   /// <summary>
   /// Start Params
   /// </summary>
   public static void Reset()
   {
      // Clears the pending start handler; SetStartup calls it first, so each new start replaces
      // any earlier one.
      Debug.Log("Resetting AppUI Start Params");
      Start_EventHandler = null;
   }

   public static void StartNewSinglePlayerLevel(string level)
   {
      // Same as the two-argument form with a default SinglePlayerNewGameInfo.
      StartNewSinglePlayerLevel(level, new SinglePlayerNewGameInfo());
   }

   public static void StartNewSinglePlayerLevel(string level, SinglePlayerNewGameInfo info)
   {
      SetStartup(new BattleboardCampaignHandler(level, info));
   }

   public static void SetStartup(BattleBoardEventHandler handler)
   {
      Reset();
      Start_EventHandler = handler;
   }

   public static void StartNewVsAi(InitGamePlayerInfo aiInfo, SelectedExpansions exp)
   {
      SetStartup(new BattleboardVsAiHandler(aiInfo, exp));
   }	

   /// <summary>
   /// Chooses the handler from the saved level name: a null level or one starting with "VsAi"
   /// resumes a vs-AI game, and any other name resumes a campaign level.
   /// </summary>
   public static void LoadSinglePlayerGame(StartGameInfo info)
   {
      Reset();

      Logger.Log("info.level={0}", info.Level);
      bool vsAi = info.Level == null || info.Level.StartsWith("VsAi");

      if(vsAi)
      {
         SetStartup(new BattleboardVsAiHandler(info));
      }
      else
      {
         SetStartup(new BattleboardCampaignHandler(info));
      }
   }

   public static void StartNewOnline(OnlineGameInfo info, InitGamePlayerInfo[] players, SelectedExpansions exp)
   {
      SetStartup(new BattleboardOnlineHandler(info, players, exp));
   }

   public static void LoadOnlineGame(OnlineGameInfo info, GameDat dat)
   {
      // Remote and local loading differ only in the start mode handed to BattleboardOnlineHandler,
      // which decides what each mode does.
      SetStartup(new BattleboardOnlineHandler(BattleboardOnlineHandler.OnlineStartMode.LoadRemote, info, dat));
   }

   public static void LoadOnlineGameLocal(OnlineGameInfo info, GameDat dat)
   {
      SetStartup(new BattleboardOnlineHandler(BattleboardOnlineHandler.OnlineStartMode.LoadLocal, info, dat));
   }

   public static AppUi Find()
   {
      // FindObjectOfType returns an active AppUi in the scene, or null when there is none.
      return FindObjectOfType(typeof(AppUi)) as AppUi;
   }

   public bool IsOnline
   {
      get
      {
         // Online is decided purely by the type of the running event handler.
         return mEventHandler is BattleboardOnlineHandler;
      }
   }

   public bool IsOnlineShortGame
   {
      get
      {
         // The as-cast cannot give null here because IsOnline already checked the type and &&
         // short-circuits.
         return IsOnline && (mEventHandler as BattleboardOnlineHandler).TurnTime == OnlineGameTurnTime.Short;
      }
   }

   public bool IsOnlineLongGame
   {
      get
      {
         return IsOnline && (mEventHandler as BattleboardOnlineHandler).TurnTime == OnlineGameTurnTime.Long;
      }
   }
   /// <summary>
   /// Model this UI renders; many members read it without a null check.
   /// </summary>
   public GameState game
   {
      get;
      set;
   }

   public bool EnableGrayScale
   {
      get
      {
         return false;
      }

      set 
      {
      }
   }

   /// <summary>
   /// The old top is suspended before the new handler goes in at index 0 and gets OnPush, so one
   /// handler at a time is active.
   /// </summary>
   public void PushInputHandler(InputHandler inp)
   {
      if(mInputHandlers.Count > 0)
      {
         mInputHandlers[0].OnSuspend();
      }

      Debug.Log("Pushing input handler " + inp);

      mInputHandlers.Insert(0, inp);
      inp.OnPush();
   }

   /// <summary>
   /// Expects a non-empty stack; the removed handler gets OnPop before the one beneath gets
   /// OnResume. Popping the last entry leaves the stack empty until something is pushed again.
   /// </summary>
   public void PopInputHandler()
   {
      mInputHandlers[0].OnPop();
      mInputHandlers.RemoveAt(0);

      if(mInputHandlers.Count > 0)
      {
         Debug.Log("Pop input handler to " + mInputHandlers[0]);
         mInputHandlers[0].OnResume();
      }
   }

   /// <summary>
   /// Handlers are popped one at a time so each gets OnPop; those below also get a brief OnResume
   /// as they become top on the way down.
   /// </summary>
   public void ResetInputHandlers(InputHandler inp)
   {
      while(mInputHandlers.Count > 0)
         PopInputHandler();

      PushInputHandler(inp);
   }

   /// <summary>
   /// Only the outermost call creates the SeqAnim and sets its interval; nested calls just raise
   /// the depth, so an inner BeginAnim(0) inside BeginSeq keeps the outer 0.05 interval.
   /// </summary>
   public void BeginAnim(float ainterval)
   {
      if(mSeqAnim == null)
      {
         mSeqAnim = new SeqAnim();
         mSeqAnim.interval = ainterval;
         mSeqAnimDepth = 1;
      }
      else
      {
         ++mSeqAnimDepth;
      }
   }

   /// <summary>
   /// Each CommitAnim pairs with an earlier BeginAnim; when the depth drops back to zero the
   /// finished group is queued, or dropped if it holds nothing.
   /// </summary>
   public void CommitAnim()
   {
      --mSeqAnimDepth;
      if(mSeqAnimDepth == 0)
      {
         if(!mSeqAnim.IsEmpty)
            mAnimList.Add(mSeqAnim);

         mSeqAnim = null;
      }
   }

   /// <summary>
   /// Inside an open group the animation joins that group; otherwise it goes straight onto the play
   /// queue.
   /// </summary>
   public void AddAnim(ICardAnim anim)
   {
      if(mSeqAnim != null)
      {
         mSeqAnim.AddAnim(anim);
      }
      else
      {
         mAnimList.Add(anim);
      }
   }

   public bool IsAnimating()
   {
      return mAnimList.Count > 0;
   }

   /// <summary>
   /// Called once per frame from Update, after online results are handled and before the top input
   /// handler updates.
   /// </summary>
   void ProcessAnimation()
   {
      // The head is started once and then ticked each frame until it has ended.
      if(mAnimList.Count > 0 && mAnimList[0] != mStartedAnim)
      {
         mStartedAnim = mAnimList[0];
         mStartedAnim.Start();
      }
      if(mAnimList.Count > 0)
         mAnimList[0].Tick();
      // The finished head is ended and removed in the same frame, so the next animation starts on
      // the following frame.
      if(mAnimList.Count > 0 && mAnimList[0].IsEnded)
      {
         mAnimList[0].End();
         mAnimList.RemoveAt(0);

         if(mAnimList.Count > 0)
         {
         }
      }
   }

   /// <summary>
   /// Yields one frame at a time until the queue is empty; callers chain it with yield return
   /// StartCoroutine so their next step waits for every queued animation.
   /// </summary>
   public IEnumerator WaitAnim()
   {
      while(IsAnimating())
      {
         yield return 0;
      }
   }

   public GameObject TradeIcon
   {
      get
      {
         // The counter's parent object is treated as the icon.
         return tradeCounter.transform.parent.gameObject;
      }
   }

   public GameObject CombatIcon
   {
      get
      {
         return combatCounter.transform.parent.gameObject;
      }
   }	

   /// <summary>
   /// Wraps SaveTransform.SaveLoc for the location names used in InitLocations.
   /// </summary>
   SaveTransform saveLoc(string locname)
   {
      return SaveTransform.SaveLoc(this, locname);
   }

   /// <summary>
   /// Captures every board anchor once at startup; the loop counts set how many positions each
   /// scroller receives: 5 hand, 5 played, 3 own bases, 4 opponent bases and 5 opponent hand.
   /// </summary>
   void InitLocations()
   {
      for(int i = 0; i < 2; ++i)
      {
         mDeckLocs[i] = saveLoc("deck" + i);
      }

      mHoverLoc = saveLoc("hover");

      mExplorerLoc = saveLoc("explorer0");

      mMainDeckLoc = saveLoc("mainDeck0");

      mDrawLoc[0] = saveLoc("drawLoc0");
      mDrawLoc[1] = saveLoc("drawLoc1");

      mEventLoc = saveLoc("eventLoc");

      for(int i = 0; i < 2; ++i)
      {
         mDiscardLocs[i] = saveLoc("discard" + i);
      }

      for(int i = 0; i < 5; ++i)
      {
         mCenterLocs[i] = saveLoc("center" + i);
      }

      for(int i = 0; i < 5; ++i)
         handScroller.AddLoc(saveLoc("hand" + i));

      for(int i = 0; i < 5; ++i)
         playedScroller.AddLoc(saveLoc("played" + i));

      for(int i = 0; i < 3; ++i)
         baseScroller.AddLoc(saveLoc("base" + i));

      for(int i = 0; i < 4; ++i)
         oppBaseScroller.AddLoc(saveLoc("oppbase" + i));

      for(int i = 0; i < 5; ++i)
         oppHandScroller.AddLoc(saveLoc("opphand" + i));

      // Player anchors wrap the avatar transforms directly instead of a named location.
      mPlayerLocs[0] = new SaveTransform(this, LocalPlayerScript.gameObject.transform, "player0");
      mPlayerLocs[1] = new SaveTransform(this, OppPlayerScript.gameObject.transform, "player1");

   }

   /// <summary>
   /// Splits at the first space, so "c Some Card" gives cmd "c" and arg "Some Card", while "draw"
   /// gives an empty arg; each command then changes the live game directly.
   /// </summary>
   void HandleConsoleCommand(string input)
   {
      int spaceIdx = input.IndexOf(' ');
      string cmd;
      string arg;

      if(spaceIdx < 0)
      {
         cmd = input;
         arg = string.Empty;
      }
      else
      {
         cmd = input.Substring(0, spaceIdx);
         arg = input.Substring(spaceIdx+1);
      }

      Debug.Log("cmd="+cmd+" args="+arg+".");	

      if(cmd == "auth")
      {
         // int.Parse throws when the argument is not a number.
         game.SetAuthority(game.currentPlayer, int.Parse(arg), null);
      }
      else if(cmd == "c")
      {
         // The new card gets a game object at the slot of the last deck index before DrawCard
         // runs, so the move callback has an object to animate into the hand.
         GameCard gc = game.CreateCard(game.currentPlayer, -1, game.currentPlayer.deck, arg, CardLoc.Deck);
         CreateCard(gc, GetDeckTransform(game.currentPlayer, game.currentPlayer.deck.Count-1));
         game.DrawCard(game.currentPlayer);
      }
      else if(cmd == "ct")	
      {
         game.CreateCard(null, -1, game.mainDeck, arg, CardLoc.MainDeck);
      }
      else if(cmd == "createbase")
      {
         game.ShowMessage("Adding " + arg, null);
         game.CreateCardIntoGame(arg, game.currentPlayer, game.currentPlayer.mPermanents, CardLoc.Base);
      }
      else if(cmd == "createplayed")
      {
         game.ShowMessage("Adding " + arg, null);
         game.CreateCardIntoGame(arg, game.currentPlayer, game.currentPlayer.played, CardLoc.Played);
      }
      else if(cmd == "status")
      {
         Debug.Log("blobsPlayedThisTurn=" + game.blobsPlayedThisTurn);
         Debug.Log("basesPlayedThisTurn=" + game.basesPlayedThisTurn);
      }
      else if(cmd == "draw")
      {
         game.DrawCard(game.currentPlayer);
      }
      else if(cmd == "o")
      {
         GameCard gc = game.CreateCard(game.otherPlayer, -1, game.otherPlayer.deck, arg, CardLoc.Deck);
         CreateCard(gc, GetDeckTransform(game.otherPlayer, game.otherPlayer.deck.Count-1));
         game.DrawCard(game.otherPlayer);
      }
      else if(cmd == "discard")
      {
         game.DiscardAtStart(game.otherPlayer, 1, null);
      }
      else if(cmd == "od")	
      {
         game.DiscardPlayerCards(game.otherPlayer, 0);
      }
      else if(cmd == "rot")
      {
         game.RotateCenterRow(game.otherPlayer);
      }
      else if(cmd == "win")
      {
         EndGame(game.currentPlayer, "You have won!");
      }	
      else if(cmd == "shake")
      {
         ShakeCamera();
      }		
      else if(cmd == "pexplode")
      {
         LocalPlayerScript.Explode();
      }
      else if(cmd == "oexplode")
      {
         OppPlayerScript.Explode();
      }
      else if(cmd == "odet")
      {
         OppPlayerScript.Detonate();
      }
      else if(cmd == "odet2")
      {
         OppPlayerScript.BigDetonate();
      }
      else if(cmd == "pdet")
      {
         LocalPlayerScript.Detonate();
      }
      else if(cmd == "pdet2")
      {
         LocalPlayerScript.BigDetonate();
      }
      else if(cmd == "save")
      {
         SaveGame();
      }
      else if(cmd == "cancelsave")
      {
         SaveGameManager.CancelSaveGame();
      }
      else if(cmd == "nsave")
      {
         // Serializes the start-of-turn state, the queued network messages and the start info, and
         // writes them to the file path given as the argument.
         GameDat dat = new GameDat(game.StartTurnState, NetworkManager.Instance.MessageQueue, new StartGameInfo(game));
         string msg = MySerializer.SerializeObject(dat.Serialize());
         File.WriteAllText(arg, msg);
      }
      else if(cmd == "discardme")
      {
         // An empty argument means one card; "discardme 2" pushes an effect to discard two, then
         // OnInput lets the effect stack run.
         var count = arg == string.Empty ? 1 : int.Parse(arg);
         game.PushEffect(game.currentPlayer, new DiscardCardGameEffect(){ Value = count, ScrapCard = false }, false);
         OnInput();
      }
      else if(cmd == "cleartraderow")
      {
         game.mainDeck.Clear();
         // Scraps every center row card, then removes explorer cards from the end; the while loop
         // ends only because ScrapCard takes the card out of explorerRow.
         for(int i = 0; i < game.centerRow.Length; ++i)
         {
            game.ScrapCard(game.centerRow[i]);
         }
         while(game.explorerRow.Count > 0)
         {
            game.ScrapCard(game.explorerRow[game.explorerRow.Count-1]);
         }

      }
      else if(cmd == "scrapdeck")
      {
         // Like the explorer loop, this ends only as ScrapCard takes each card out of the deck.
         while(game.currentPlayer.deck.Count > 0)
         {
            game.ScrapCard(game.currentPlayer.deck[0]);
         }
      }
      else if(cmd == "trade")
      {
         game.SetTrade(game.localPlayer, System.Convert.ToInt32(arg), null);
      }
      else if(cmd == "combat")
      {
         game.SetCombat(game.localPlayer, System.Convert.ToInt32(arg), null);
      }
      else if(cmd == "info")
      {
         Debug.Log("persist_path=" + Application.persistentDataPath + " id=" + SystemInfo.deviceUniqueIdentifier);
         Debug.Log("rand_seed=" + game.rand.Seed);
      }
      else if(cmd == "rank")
      {
         // Uses the scene's GameAI and casts its behavior to RankingAiBehavior to log the purchase
         // rating of the named card.
         GameAI ai = (GameAI)FindObjectOfType(typeof(GameAI));
         GameCard card = game.CreateCard(null, -1, null, arg, CardLoc.CenterRow);
         float rating = (ai.behavior as RankingAiBehavior).BuyCardRating(card);
         Debug.Log("Rating for " + card.def.name + " = " + rating);
      }
      else if(cmd == "test_draw")
      {
         TestCounts();
         TestDraw();
      }
      else if(cmd == "?achieve")
      {
         Debug.Log("gambitTurn=" + game.turnThatPlayedGambit);
      }
      else if(cmd == "achieve2")
      {
         Achievements.Instance.TrackAchievements(game);
         FindObjectOfType<AchievementPanel>().Show(2, true, () => {});
      }
      else if(cmd == "test-bh")
      {
         game.PushEffect(game.localPlayer, new BlackHoleEffect(), false);
         OnInput();
      }	
   }

   /// <summary>
   /// Starts one separate pass-and-play game and logs how many center row and main deck cards each
   /// faction has; the live game is not touched.
   /// </summary>
   void TestCounts()
   {
      Dictionary<string, int> counts = new Dictionary<string, int>();

      GameState rotateState = new GameState();
      rotateState.StartGame(GameMode.PassAndPlay, 
                            new InitGamePlayerInfo[]{
                            new InitGamePlayerInfo("p1","Fleet HQ"),
                            new InitGamePlayerInfo("p2","Fleet HQ")}, 
                            new SelectedExpansions(),
                            0);
      foreach(GameCard gc in rotateState.centerRow)
      {
         string f = gc.def.faction;
         if(!counts.ContainsKey(f))
         {
            counts.Add(f, 0);
         }
         counts[f]++;
      }
      foreach(GameCard gc in rotateState.mainDeck)
      {
         string f = gc.def.faction;
         if(!counts.ContainsKey(f))
         {
            counts.Add(f, 0);
         }
         counts[f]++;
      }
      foreach(string f in counts.Keys)
      {
         Debug.Log(string.Format("Counts #{0} = #{1}", f, counts[f]));
      }
   }

   /// <summary>
   /// Starts 10000 separate games and sums the factions of their opening center row cards, so the
   /// totals across factions equal 10000 times the center row size.
   /// </summary>
   void TestDraw()
   {
      RandGen rgen = new RandGen();
      Dictionary<string, int> counts = new Dictionary<string, int>();

      for(int i = 0; i < 10000; ++i)
      {
         GameState rotateState = new GameState();
         // Each game gets its own seed from rgen, so the opening rows differ between runs.
         rotateState.rand = new RandGen(rgen.Next());
         rotateState.StartGame(GameMode.PassAndPlay, 
                               new InitGamePlayerInfo[]{
                               new InitGamePlayerInfo("p1","Fleet HQ"),
                               new InitGamePlayerInfo("p2","Fleet HQ")}, 
                               new SelectedExpansions(),
                               0);
         foreach(GameCard gc in rotateState.centerRow)
         {
            string f = gc.def.faction;
            if(!counts.ContainsKey(f))
            {
               counts.Add(f, 0);
            }
            counts[f]++;
         }	
      }

      foreach(string f in counts.Keys)
      {
         Debug.Log(string.Format("#{0} = #{1}", f, counts[f]));
      }
   }

   /// <summary>
   /// Splits on ';' and waits for all animations after each command, so "c A;c B" finishes
   /// animating A before B is created.
   /// </summary>
   IEnumerator ProcessConsoleCommands(string input)
   {
      string[] cmds = input.Split(';');
      foreach(string s in cmds)
      {
         HandleConsoleCommand(s);
         yield return StartCoroutine(WaitAnim());
      }
   }

   public void ConsoleInput(string input)
   {
      StartCoroutine(ProcessConsoleCommands(input));
   }

   /// <summary>
   /// Pausing saves the game; on resume an online game fetches its state again to pick up changes
   /// made while paused.
   /// </summary>
   void OnApplicationPause(bool paused)
   {
      if(paused)
      {
         SaveGame();
      }
      else
      {
         if(IsOnline)
         {
            FetchGameInfo();
         }
      }
   }

   void OnApplicationQuit()
   {
      SaveGame();
   }

   public void PlayerEffectChanged(GamePlayer pl)
   {
   }

   /// <summary>
   /// Each scroller is first emptied, then pointed at the model's live lists; hand and base
   /// scrollers follow the local and remote players, while the played scroller follows whoever is
   /// current.
   /// </summary>
   void ResetScrollers()
   {
      handScroller.SetCards(new List<GameCard>());
      oppHandScroller.SetCards(new List<GameCard>());
      playedScroller.SetCards(new List<GameCard>());
      baseScroller.SetCards(new List<GameCard>());
      oppBaseScroller.SetCards(new List<GameCard>());

      Debug.Log("ResetScrollers() playedScroller=" + game.currentPlayer.name);
      handScroller.SetCards(game.localPlayer.hand);
      oppHandScroller.SetCards(game.remotePlayer.hand);
      playedScroller.SetCards(game.currentPlayer.played);
      baseScroller.SetCards(game.localPlayer.mPermanents);
      oppBaseScroller.SetCards(game.remotePlayer.mPermanents);
   }

   void ResetPlayer(PlayerClick cl, GamePlayer pl)
   {
      cl.SetAuthority(pl.authority);
      cl.SetName(pl.name);
      cl.SetAvatar(pl.avatar);
   }

   /// <summary>
   /// Counters show the current player's trade and combat, while avatars and deck counts cover both
   /// players.
   /// </summary>
   void ResetUiCommon()
   {
      SetTradeCounter(game.currentPlayer.trade);
      SetCombatCounter(game.currentPlayer.combat);
      UpdateDeckCounts();
      ResetPlayer(LocalPlayerScript, game.localPlayer);
      ResetPlayer(OppPlayerScript, game.remotePlayer);
   }

   /// <summary>
   /// Only the local player's turn is announced, as a queued message and sound.
   /// </summary>
   void NotifyTurn()
   {
      if(game.currentPlayer == game.localPlayer)
      {
         AddAnim(new DelegateAnim( () => 
                                  { 
                                  ShowMessage(game.currentPlayer.name + "'s Turn");
                                  SoundManager.Play("your-turn");
                                  }));
      }
   }

   /// <summary>
   /// Rebuilds the board from the model: waits for pending animations, destroys every card object
   /// tagged CardGameObject, recreates objects for both discards, the explorer row, the center row
   /// and both decks at their stacked slots, then refreshes counters and avatars.
   /// </summary>
   IEnumerator ResetEntireUiCoroutine(bool startturn)
   {
      yield return StartCoroutine(WaitAnim());
      foreach(GameObject go in GameObject.FindGameObjectsWithTag("CardGameObject"))
      {
         Destroy(go);
      }	
      ResetScrollers();

      for(int i = 0; i < game.localPlayer.discard.Count; ++i)
      {
         CreateCard(game.localPlayer.discard[i], GetDiscardTransform(game.localPlayer, i));
      }
      for(int i = 0; i < game.remotePlayer.discard.Count; ++i)
      {
         CreateCard(game.remotePlayer.discard[i], GetDiscardTransform(game.remotePlayer, i));
      }
      for(int i = 0; i < game.explorerRow.Count; ++i)
      {
         CreateCard(game.explorerRow[i], GetExplorerTransform(i));
      }
      for(int i = 0; i < game.centerRow.Length; ++i)
      {
         GameCard gc = game.centerRow[i];
         // Center row slots can be empty, and empty ones get no object.
         if(gc != null)
         {
            CreateCard(gc, mCenterLocs[i]);
         }
      }
      for(int i = 0; i < game.localPlayer.deck.Count; ++i)
      {
         CreateCard(game.localPlayer.deck[i], GetDeckTransform(game.localPlayer, i));
      }
      for(int i = 0; i < game.remotePlayer.deck.Count; ++i)
      {
         CreateCard(game.remotePlayer.deck[i], GetDeckTransform(game.remotePlayer, i));
      }

      ResetUiCommon();
      NotifyTurn();

      // wait for above changes to animate to ensure
      // the animations shown are actually for propper
      // turnstate
      yield return StartCoroutine(WaitAnim());

      // Crisis event cards are replaced in every case except an online game on the opponent's
      // turn.
      if(IsOnline && game.currentPlayer != game.localPlayer)
      {
      }
      else
      {
         game.ReplaceCrisisEventCards();
      }

      // With startturn, control goes to whoever moves next: an AI player gets the scene's GameAI
      // wired to it, the local player starts a turn, and an online opponent's turn waits behind
      // WaitForOnlineInputHandler, which replaces a NextGameInputHandler on top.
      if(startturn)
      {
         if(game.currentPlayer.IsAi)
         {
            GameAI ai = (GameAI)FindObjectOfType(typeof(GameAI));
            ai.game = game;
            ai.behavior = game.currentPlayer.ai;
            ai.player = game.currentPlayer;
            game.currentPlayer.ai.ai = ai;
            ai.StartAi();
         }
         else if(game.currentPlayer == game.localPlayer)
         {
            LocalPlayerStartTurn();
         }
         else if(IsOnline)
         {
            {
               if(TopInputHandler.GetType() == typeof(NextGameInputHandler))
               {
                  PopInputHandler();
               }
               PushInputHandler(new WaitForOnlineInputHandler(this));
            }
         }
      }
   }

   /// <summary>
   /// The campaign's start coroutine also runs on turns 1 and 2. StandardInputHandler is pushed
   /// before the StartTurnEffect, so effects run by OnInput see it as the top handler.
   /// </summary>
   public void LocalPlayerStartTurn()
   {
      if(game.Turn <= 2)
      {
         StartCoroutine(game.Campaign.StartGameCoroutine());
      }		
      PushInputHandler(new StandardInputHandler(this));
      game.PushEffect(game.localPlayer, new StartTurnEffect(), false);
      game.AutoplayDiscard();	
      OnInput();
   }

   /// <summary>
   /// Replays received messages on the model with input blocked. Messages that CanCoalesce with the
   /// next one are grouped and waited on together; for A, B, C where A coalesces with B but B not
   /// with C, A+B play as one group, then a wait, then C alone with its own wait.
   /// </summary>
   IEnumerator ReplayNetworkMessagesCoroutine(List<NetworkMessage> messages)
   {
      PushInputHandler(new NullInputHandler());		
      // ReplayMode makes ResetUi and RcvOnlineUpdate return early while messages are applied.
      NetworkManager.Instance.ReplayMode = true;

      int i = 0;
      bool is_coalescing = false;
      while(true)
      {
         if(i >= messages.Count)
            break;

         NetworkMessage msg = messages[i];
         NetworkMessage nextmsg = i < messages.Count-1 ? messages[i+1] : null;
         bool coalesce_with_next = nextmsg != null && msg.CanCoalesce(nextmsg);
         if(coalesce_with_next && !is_coalescing)
         {
            is_coalescing = true;
            Debug.Log("=== Coalescing ===");
            BeginAnim(IsFasterAnim ? 0 : 0.025f);
         }

         Debug.Log("Replaying msg=" + msg);
         msg.HandleMessage(game);			

         if(!coalesce_with_next)
         {
            if(is_coalescing)
            {
               is_coalescing = false;
               Debug.Log("=== Commiting Coalescing ===");
               CommitAnim();
            }
            Debug.Log("WaitAnim");
            yield return StartCoroutine(WaitAnim());
         }

         ++i;
      }

      NetworkManager.Instance.ReplayMode = false;

      // if game ended in message handling, we dont want to
      // continue on with UI updating, etc that may cause
      // the game to be saved
      if(game.IsEnded)
      {
         yield break;
      }

      yield return StartCoroutine(WaitAnim());
      // Pops the NullInputHandler pushed at the start, then runs a full rebuild that also starts
      // the next turn.
      PopInputHandler();
      yield return StartCoroutine(ResetEntireUiCoroutine(true));
   }

   /// <summary>
   /// Does nothing during replay, since the replay coroutine runs its own rebuild at the end.
   /// Otherwise the stack is cleared to a NullInputHandler, NextGameInputHandler is added when an
   /// online opponent is to move, the rebuild starts and the game is saved.
   /// </summary>
   public void ResetUi(bool startturn)	
   {
      if(NetworkManager.Instance.ReplayMode)
         return;
      
      ResetInputHandlers(new NullInputHandler());
      if(IsOnline && game.localPlayer != game.currentPlayer)
      {
         PushInputHandler(new NextGameInputHandler(this));
      }
      StartCoroutine(ResetEntireUiCoroutine(startturn));

      SaveGamePeriodic();
   }

   public IEnumerator StartOnlineResetAndReplay(List<NetworkMessage> messages)
   {
      // Rebuilds without starting a turn, so the replay that follows decides who acts.
      yield return StartCoroutine(ResetEntireUiCoroutine(false));
      yield return StartCoroutine(ReplayNetworkMessagesCoroutine(messages));
   }

   public bool IsFasterAnim
   {
      get
      {
         // Only a stored value of 1 counts; a missing key reads as 0, which means normal speed.
         return PlayerPrefs.GetInt("starrealms.fasterAnim") == 1;
      }
   }

   /// <summary>
   /// Prepares the scene, then hands control to the chosen event handler; InitLocations must come
   /// before StartGame because card placement uses the anchors.
   /// </summary>
   void Start()
   {
      Debug.Log ("Starting AppUI");

      mMouseZoneMask = 1 << LayerMask.NameToLayer ("MouseZone");

      GameLogScript.Clear();

      Screen.sleepTimeout = SleepTimeout.NeverSleep;

      // Faster mode doubles the tween speed factor, and below it halves each scroller's animation
      // time and removes its delay.
      cardTweenSpeeds.ScaleSpeedsBy(IsFasterAnim ? 2 : 1);

      ScrollerManager[] scrollers = new ScrollerManager[]{ 
         handScroller, playedScroller, oppHandScroller, baseScroller, oppBaseScroller };

      if(IsFasterAnim)
      {
         foreach(ScrollerManager scroll in scrollers)
         {
            scroll.AnimTime /= 2;
            scroll.DelayTime = 0.0f;
         }
      }

      HOTween.Init();

      InitLocations ();

      // Pushed first so TopInputHandler has an entry before the event handler starts the game.
      PushInputHandler(new NullInputHandler());

      LocalPlayerScript.Visible = false;
      OppPlayerScript.Visible = false;
      deck0Count.GetComponent<Renderer>().enabled = false;
      deck1Count.GetComponent<Renderer>().enabled = false;

      foreach(GameObject go in GameObject.FindGameObjectsWithTag("Scroller"))
      {
         go.GetComponent<ButtonScript>().Visible = false;
      }

      // With no start set up beforehand, a saved single-player game is resumed if one exists;
      // otherwise an easy AI game with crisis events starts.
      if(Start_EventHandler == null)
      {
         if(SaveGameManager.HasSaveGame)
         {
            LoadSinglePlayerGame(SaveGameManager.LoadGame());
         }
         else
         {
            var info = new InitGamePlayerInfo("Easy AI", "Viper", "Easy");
            var exp = new SelectedExpansions();
            exp.CrisisEvents = true;
            StartNewVsAi(info, exp);
         }
      }

      // Resets the network singleton so no earlier game, queued message or replay flag carries
      // into this match.
      NetworkManager.Instance.Game = null;
      NetworkManager.Instance.MessageQueue.Clear();
      NetworkManager.Instance.Mode = NetworkManagerMode.None;
      NetworkManager.Instance.MessageQueue.Clear();
      NetworkManager.Instance.ReplayMode = false;
		
      dcIndicator.enabled = false;
      achievementButton.gameObject.SetActive(false);
		
      mEventHandler = Start_EventHandler;
      mEventHandler.StartGame(this);
   }

   /// <summary>
   /// Works on a copy so the shared style stays unchanged; font size scales with GuiSetup.Scale, so
   /// size 20 at scale 1.5 becomes 30.
   /// </summary>
   GUIStyle cardMsgGuiStyle(Color acolor)
   {
      GUIStyle style = new GUIStyle(cardMsgStyle);
      style.normal.textColor = acolor;
      style.fontSize = (int)((float)style.fontSize * GuiSetup.Scale());
      return style;
   }

   /// <summary>
   /// Adds a size factor on top of the screen scale; 20 at 1.5 with scale 1.5 gives (int)45.0 = 45.
   /// </summary>
   GUIStyle cardMsgGuiStyle(Color acolor, float sizemul)
   {
      GUIStyle style = new GUIStyle(cardMsgStyle);
      style.normal.textColor = acolor;
      style.fontSize = (int)((float)style.fontSize * sizemul * GuiSetup.Scale());
      return style;
   }

   /// <summary>
   /// The text changes inside a queued delegate, so the counter updates in step with the animation
   /// queue instead of at once.
   /// </summary>
   void SetTradeCounter(int trade)
   {		
      AddAnim(new DelegateAnim(() =>
                              {
                              tradeCounter.text = trade.ToString();
                              }));
   }

   void SetCombatCounter(int combat)
   {
      AddAnim(new DelegateAnim( () => 
                               {
                               combatCounter.text = combat.ToString();
                               }));
   }	

   void UpdateDeckCountCallback(object data)
   {
      // Expects two strings, local count first; showing the renderers here undoes the hiding done
      // in Start.
      string[] counts = (string[])data;
      deck0Count.text = counts[0];
      deck1Count.text = counts[1];
      deck0Count.GetComponent<Renderer>().enabled = true;
      deck1Count.GetComponent<Renderer>().enabled = true;
   }	

   void UpdateDeckCounts()
   {
      // Counts are captured as strings when queued, so the display shows the sizes at that moment
      // even if the decks change before the animation plays.
      AddAnim(new DelegateAnim(UpdateDeckCountCallback, new string[]{"" + game.localPlayer.deck.Count, "" + game.remotePlayer.deck.Count}));
   }

   public void ShakeCamera()
   {
      foreach(Camera cam in Camera.allCameras)
      {
         var ctrl = cam.GetComponent<CameraScript>();
         // Cameras without CameraScript are skipped.
         if(ctrl != null)
         {
            ctrl.StartCameraShake();
         }
      }	
   }

   /// <summary>
   /// Handles a batch move: for Discard, every card's tween goes into one SeqAnim with zero
   /// interval, aimed at a stack offset taken from the owner's discard count; Draw refreshes the
   /// hand scroller of the first card's owner and the deck counts, and any other reason does
   /// nothing here.
   /// </summary>
   public void CardsMoved(List<GameCard> cards, CardMovedReason reason)
   {
      if(cards.Count == 0)
         return;

      if(reason == CardMovedReason.Discard)
      {
         SeqAnim anim = new SeqAnim(0.0f);
         foreach(GameCard gc in cards)
         {
            anim.AddAnim(new CardAnim(GetDiscardTransform(gc.owner, gc.owner.discard.Count), gc, cardTweenSpeeds.FromPlayedToDiscardAnimSpeed));
         }
         AddAnim(anim);
      }
      else if(reason == CardMovedReason.Draw)
      {
         if(cards.Count > 0 && cards[0].owner == game.localPlayer)
            handScroller.Refresh();
         else
            oppHandScroller.Refresh();

         UpdateDeckCounts();
      }
   }

   /// <summary>
   /// Two groups: first every card now in the deck snaps, with zero duration, onto the discard pile
   /// turned 180 degrees; then each card is sent with TweenTo to its stacked deck slot i.
   /// </summary>
   public void ShuffleDiscard(GamePlayer pl)
   {
      BeginAnim(0);
      foreach(GameCard gc in pl.deck)
      {
         AddAnim(new CardAnim(GetDiscardTransform(pl,0).Rotate(0,0,180), gc, 0.0f));
      }
      CommitAnim();

      BeginAnim(IsFasterAnim ? 0.0f : 0.05f);
      for(int i = 0; i < pl.deck.Count; ++i)
      {
         var gc = pl.deck[i];
         GetDeckTransform(pl, i).TweenTo(gc, 0.05f);
      }
      CommitAnim();

      UpdateDeckCounts();
   }

   /// <summary>
   /// Reacts to one card changing place in two passes: the first switch animates the card toward
   /// gc.loc, the second tidies the area it left (prevLoc). The card script is enabled again if one
   /// exists.
   /// </summary>
   public void CardMoved(GameCard gc, CardMovedReason reason, CardLoc prevLoc, int prevIdx)
   {
      Debug.Log("IAppUi.CardMoved " + gc + " prevloc=" + prevLoc);

      CardScript cs = CardScript.Get(gc);
      if(cs != null) cs.CardEnabled = true;

      if(reason == CardMovedReason.Create)
      {
         CreateCard(gc, mMainDeckLoc);
      }


      switch(gc.loc)
      {
      case CardLoc.CenterRow:
         // Rotation slides the existing object to slot LocIdx; any other arrival gets a new object
         // at the main deck that then flies to its slot.
         if(reason == CardMovedReason.RotateCenterRow)
         {
            mCenterLocs[gc.LocIdx].TweenTo(gc, 0.2f);
         }	
         else
         {
            CreateCard(gc, mMainDeckLoc);
            mCenterLocs[gc.LocIdx].TweenTo(gc, 0.5f);
         }
         break;

      case CardLoc.Discard:
         if(reason == CardMovedReason.Acquire)
         {
            SoundManager.Play("acquire");
            GameLogScript.LogEntry(string.Format ("Acquired {0}.", game.LogCardString(gc.def)));
         }
         // A card leaving a base for the discard is treated as an attacked base: logged,
         // detonation sound, and its object detonates if it has one.
         if(prevLoc == CardLoc.Base)
         {
            string msg = string.Format ("Attacked {0}", game.LogCardString(gc.def));
            GameLogScript.LogEntry(msg);
            SoundManager.Play("detonate");
            
            if(cs != null)
            {
               cs.Detonate();
            }
         }

         GetDiscardTransform(gc.owner, gc.owner.discard.Count).TweenTo(gc, cardTweenSpeeds.FromPlayedToDiscardAnimSpeed);
         break;

      case CardLoc.Deck:
         if(reason == CardMovedReason.AcquireTopDeck)
         {
            SoundManager.Play("acquire");
            GameLogScript.LogEntry(string.Format ("Acquired {0} to top of deck.", game.LogCardString (gc.def)));
         }
         {
            // Shuffles use the discard-to-deck speed; everything else uses 1.0.
            float speed = reason == CardMovedReason.Shuffle ? cardTweenSpeeds.FromDiscardToDeckAnimSpeed : 1.0f;
            GetDeckTransform(gc.owner, gc.owner.deck.Count).TweenTo(gc, speed);
            UpdateDeckCounts();
            break;
         }
      case CardLoc.Base:
         GameLogScript.LogEntry(string.Format ("Played {0}.", game.LogCardString(gc.def)));
         if(gc.owner == game.localPlayer)
            baseScroller.ScrollVisible(gc);
         else
            oppBaseScroller.ScrollVisible(gc);
         break;

      case CardLoc.Played:
         playedScroller.ScrollVisible(gc);
         break;

      case CardLoc.Hand:
         {
            SaveTransform drawloc;
            ScrollerManager scroller;
            if(gc.owner == game.localPlayer)
            {
               drawloc = mDrawLoc[0];
               scroller = handScroller;
            }
            else
            {
               drawloc = mDrawLoc[1];
               scroller = oppHandScroller;
            }

            // Draws first travel on a linear curve to the owner's draw anchor, then the scroller
            // brings the card into view.
            if(reason == CardMovedReason.Draw)
            {
               var anim = new CardAnim(drawloc, gc, cardTweenSpeeds.FromDeckToHandSpeed);
               anim.animCurve = CardAnim.LINEAR_ANIMATION_CURVE;
               AddAnim(anim);
            }
            scroller.ScrollVisible(gc);

         }
         break;

      case CardLoc.Null:
         // A crisis event card moves to the event spot, pauses, then rises 5 units; any other card
         // leaving play tweens to the main deck turned 180 degrees.
         if(reason == CardMovedReason.CrisisEvent)
         {
            SeqAnim anim = new SeqAnim(-1);
            anim.AddAnim(new CardAnim(mEventLoc, gc, 0.5f));
            anim.AddAnim(new PauseAnim());
            anim.AddAnim(new CardAnim(mEventLoc.OffsetY(5.0f), gc, 1.0f));
            AddAnim(anim);
         }
         else
         {
            mMainDeckLoc.RotateY(180).TweenTo(gc, 1);
         }
         break;
      }

      switch(prevLoc)
      {
      case CardLoc.Played:
         playedScroller.Refresh();
         break;
      case CardLoc.Hand:
         if(gc.owner == game.localPlayer)
            handScroller.Refresh();
         else
            oppHandScroller.Refresh();
         break;

      // Players are swapped here compared with the Hand case: a remote player's card refreshes the
      // local hand scroller.
      case CardLoc.OtherPlayerHand:
         if(gc.owner == game.remotePlayer)
            handScroller.Refresh();
         else
            oppHandScroller.Refresh();

         break;

      case CardLoc.Base:
         if(gc.owner == game.localPlayer)
            baseScroller.ScrollVisible(gc);
         else
            oppBaseScroller.ScrollVisible(gc);
         break;

      case CardLoc.Deck:
         UpdateDeckCounts();
         break;
      }
   }

   public void CardCreated(GameCard gc)
   {
      // Only explorer row cards get an object here, at the bottom slot of the explorer stack.
      if(gc.loc == CardLoc.ExplorerRow)
      {
         CreateCard(gc, GetExplorerTransform(0));
      }
   }

   /// <summary>
   /// Accepts fetched data only while the game runs, the opponent is to move, no replay is running,
   /// the data's turn equals the local turn and the top handler allows it; data for turn 7 while
   /// the model is on turn 8 is dropped, for example.
   /// </summary>
   void RcvOnlineUpdate(GameDat dat)
   {
      if(game.IsEnded)
      {
         return;
      }

      if(game.currentPlayer == game.localPlayer)
      {
         return;
      }

      if(NetworkManager.Instance.ReplayMode)
      {
         return;
      }

      if(dat.start.CurrentTurn != game.Turn)
      {
         Debug.Log("RCV CurrentTurn=" + dat.start.CurrentTurn + " but currentturn=" + game.Turn);
         return;
      }

      if(!TopInputHandler.AllowOnlineUpdate())
      {
         Debug.Log("RCV but wrong input handler");
         return;
      }

      // The waiting handler is popped before replay, which pushes its own NullInputHandler.
      PopInputHandler();
      StartCoroutine(ReplayNetworkMessagesCoroutine(dat.messages));
   }

   /// <summary>
   /// Deck cards fill slots 0 to deck.Count-1 and hand cards continue above them; with 8 deck and 2
   /// hand cards the hand uses slots 8 and 9. Each object starts at the main deck.
   /// </summary>
   void SetupDecks(GamePlayer pl)
   {
      for(int i = 0; i < pl.deck.Count; ++i)
      {
         GameCard gc = pl.deck[i];
         CreateCard(gc, mMainDeckLoc);
         GetDeckTransform(pl, i).TweenTo(gc, 0.5f);
      }
      for(int i = 0; i < pl.hand.Count; ++i)
      {
         GameCard gc = pl.hand[i];
         CreateCard(gc, mMainDeckLoc);
         GetDeckTransform(pl, i+pl.deck.Count).TweenTo(gc, 0.5f);
      }
   }

   public void PromptChoice(GameCard srcCard, string title, string[] choices, object data, PromptCallback callback, string[] textures, bool cancellable)
   {
      // The picture menu is used only when every choice has a texture name and each one loads from
      // the "menu" bundle; if any is missing the text prompt handler is pushed instead.
      if(textures != null && textures.Length == choices.Length)
      {
         List<Texture2D> textureList = new List<Texture2D>();
         for(int i = 0; i < textures.Length; ++i)
         {
            var texture = BundleManager.Instance.LoadAsset<Texture2D>("menu", textures[i]);
            if(texture != null)
               textureList.Add(texture);
         }
         if(textureList.Count == choices.Length)
         {
            cardMenuSystem.ShowMenu(srcCard, data, textureList.ToArray(), callback, cancellable);
            return;
         }
      }
      PushInputHandler(new PromptChoiceInputHandler(this, title, choices, data, callback));
   }

   /// <summary>
   /// Saves only while the game is running and it is the local player's turn; how it is stored is
   /// left to the event handler.
   /// </summary>
   public void SaveGame()
   {
      if(game.IsEnded)
      {
         return;
      }

      if(game.currentPlayer != game.localPlayer)
      {
         return;
      }

      mEventHandler.SaveGame(this);
   }

   public void SaveGamePeriodic()
   {
      SaveGame();
   }

   public void EndGame(GamePlayer winner, string msg)
   {
      Debug.Log("Game ended winner=" + winner.name + " msg=" + msg);
      // Clears the network game reference before the handler finishes the game.
      NetworkManager.Instance.Game = null;

      if(winner == game.localPlayer)
      {
         Instantiate(endGameWinPrefab);
         SoundManager.Play("victory");
      }
      else
      {
         EnableGrayScale = true;
      }
      // The loser's avatar explodes when this queued animation plays.
      AddAnim(new DelegateAnim(()=>
                               {
                               if(winner == game.localPlayer)
                               OppPlayerScript.Explode();
                               else
                               LocalPlayerScript.Explode();
                               }));

      mEventHandler.EndGame(this, winner, msg);
   }

   public void BackToMainMenu()
   {
      // before game gets saved/abandoned (thus getting sent
      // to server), commit time tracker db change
      FindObjectOfType<GameboardTimeTracker>().SendTime();

      // Saves before disconnecting and navigating back.
      SaveGame();
      NetworkManager.Instance.Disconnect();
      GuiNavManager.Instance.GoBack();
   }

   public void ShowMessage(string title)
   {
      // The style is copied and scaled now, and the text is pushed when the animation queue
      // reaches this entry.
      GUIStyle style = new GUIStyle(msgStyle);
      style.fontSize = (int)((float)style.fontSize * GuiSetup.Scale());
      AddAnim(new DelegateAnim(() => { msgFlash.PushLocal(title, style); }));
   }

   public void ShowMessage(string title, GameContext ctx)
   {
      // Without a card to anchor to, the message falls back to the central flash.
      if(ctx == null || ctx.card == null)
      {
         ShowMessage(title);
      }
      else
      {
         AddAnim(new ScoreFlashAnim(defFlash, ctx.card.gameObject, title, cardMsgGuiStyle(Color.white)));
      }
   }

   /// <summary>
   /// Locations
   /// </summary>
   SaveTransform GetDiscardTransform(GamePlayer player, int idx)
   {
      // Each discard card sits 0.025 above the one below; index 4 is 0.1 above the anchor.
      return mDiscardLocs[player == game.localPlayer ? 0 : 1].OffsetY(.025f*idx);
   }

   public SaveTransform GetDiscardTopTransform(GamePlayer player)
   {
      // Index Count + 1 is one slot above where the next discard will land; with 3 cards the
      // offset is 4 * 0.025 = 0.1.
      int idx = player.discard.Count + 1;
      return mDiscardLocs[player == game.localPlayer ? 0 : 1].OffsetY(.025f*idx);
   }

   SaveTransform GetDeckTransform(GamePlayer player, int idx)
   {
      // Deck cards stack 0.005 apart; with 20 cards the top one, index 19, sits 0.095 above the
      // anchor.
      return mDeckLocs[player == game.localPlayer ? 0 : 1].OffsetY(.005f*idx);
   }

   SaveTransform GetExplorerTransform(int idx)
   {
      // Explorer cards stack 0.01 apart.
      return mExplorerLoc.OffsetY(.01f*idx);
   }

   SaveTransform GetOppDiscardTransform(int idx)
   {
      return mMainDeckLoc;
   }

   void DestroyGameObjects(List<GameCard> cards)
   {
      // Cards with no object are skipped, and the reference is cleared after Destroy so later code
      // sees none.
      foreach(GameCard gc in cards)
      {
         if(gc.gameObject != null)
         {
            Destroy(gc.gameObject);
            gc.gameObject = null;
         }
      }
   }

   void SetLayerDeep(GameObject go, int layer)
   {
      go.layer = 0;
      foreach(Transform t in go.transform)
      {
         SetLayerDeep(t.gameObject, layer);
      }
   }

   /// <summary>
   /// Links the new object to the model card; CreateCardGameObject alone leaves the card unlinked,
   /// which the zoom copies then set for themselves.
   /// </summary>
   public GameObject CreateCard(GameCard c, SaveTransform tr)
   {
      GameObject cardObj = CreateCardGameObject(c, tr);
      c.gameObject = cardObj;
      return cardObj;
   }

   public GameObject CreateCardGameObject(GameCard c, SaveTransform tr)
   {
      // Objects are parented to this component and tagged CardGameObject, which is what
      // ResetEntireUiCoroutine searches for when clearing the board.
      GameObject cardObj = Instantiate(cardFab);
      cardObj.transform.parent = this.transform;
      SetLayerDeep(cardObj, 0);
      cardObj.tag = "CardGameObject";
      tr.MoveTo(cardObj.transform);

      CardScript cs = cardObj.GetComponent<CardScript>();
      cs.card = c;
      cs.ui = this;
      // The start location is also stored as DestLoc, which PlayCard later saves as mInputCardPos.
      cs.DestLoc = tr;
      cs.LoadCardTexture();

      return cardObj;
   }

   void OnGUI()
   {
      GUI.skin = guiSkin;
      mGuiSetup.Setup();

      // Handler GUI is hidden while animations play, so no prompt is shown for a state still being
      // animated.
      if(!IsAnimating())
      {
         TopInputHandler.OnGui();
      }

      mGuiSetup.EndSetup();
   }

   /// <summary>
   /// Advances the pre-input queue. When it is empty, a before-play pass runs that ability with its
   /// answers, clears state and calls PlayCard again in Play mode, while any other mode hands the
   /// answers to game.PlayCard. Otherwise the first pending pre-input is shown, and its answer
   /// comes back through PlayCard (menu) or SelectCards (selection).
   /// </summary>
   void HandleNextInputCard()
   {
      if(mInputCardPreinputsRequired.Count == 0)
      {
         if(mInputCardMode == PlayCardMode.BeforePlay)
         {
            // The card is kept here because mInputCard is cleared before PlayCard is called again.
            var gc = mInputCard;

            mInputCard.def.beforePlayAbility.Process(
                  new GameContext(mInputCard, "beforeplay", mInputCard.def.beforePlayAbility), 
                  mInputCardInputs[mInputCard.def.beforePlayAbility].ToArray());
            mInputCard = null;
            mInputCardInputs.Clear();
            mInputCardPreinputsRequired.Clear();
            PlayCard(gc, PlayCardMode.Play);
         }
         else
         {
            game.PlayCard(mInputCard, mInputCardMode, mInputCardInputs);
            CancelPlayCard(false);
            OnInput();
         }
      }
      else
      {
         GameCard gc = mInputCard;

         // A Blob card being played moves to the hover spot if its first pending ability asks for
         // it; every other case returns the card to its location.
         if(gc.HasFaction(ASFaction.Blob) && (mInputCardMode == PlayCardMode.Play || mInputCardMode == PlayCardMode.BeforePlay))
         {
            Debug.Log("PlayCard() Tweening card to hover position");
            // tween card to hover position
            if(mInputCardPreinputsRequired[0].Ability.GoHoverPosition)
            {
               mHoverLoc.CreateTweener(CardScript.Get(gc).gameObject, 0.25f);
            }
            else
            {
               CardScript.Get(gc).ResetLoc();
            }
         }
         else
            CardScript.Get(gc).ResetLoc();

         if(mInputCardPreinputsRequired[0] is MenuPreInput)
         {
            MenuPreInput mpi = mInputCardPreinputsRequired[0] as MenuPreInput;
            ChoiceItem[] items = mpi.Items;
            string[] buttons = new string[items.Length];
            string[] textures = new string[buttons.Length];

            for(int i = 0; i < buttons.Length; ++i)
            {
               buttons[i] = items[i].Title;
               // Texture names are the card name plus "-choice" and the index, so the second item
               // uses "<name>-choice1".
               textures[i] = gc.def.name + "-choice" + i;
            }

            PromptChoice(gc, gc.def.name, buttons, gc, delegate(object data, int result){
                  // A negative result means the menu was cancelled.
                  if(result < 0)
                  {
                  CancelPlayCard(true);
                  }
                  else
                  {
                  // The chosen index goes back through PlayCard, which clears state and gathers
                  // pre-inputs again along the chosen branch.
                  PlayCard(gc, mInputCardMode, result);
                  }

            }, textures, true);
         }
         else if(mInputCardPreinputsRequired[0] is SelectCardPreInput)
         {
            SelectCardPreInput cpi = mInputCardPreinputsRequired[0] as SelectCardPreInput;
            // A selection the ability calls not useful is answered with an empty list and skipped,
            // and the method recurses to the next pre-input.
            if(!cpi.Ability.IsUseful(game))
            {
               List<CardAbilityInput> inputs = new List<CardAbilityInput>();
               mInputCardInputs.Add(cpi.Ability, inputs);
               mInputCardPreinputsRequired.RemoveAt(0);
               HandleNextInputCard();
            }
            else
            {
               PushInputHandler(new SelectCardInputHandler2(this, cpi));
            }
         }
         else
         {
            throw new UnityException("Invalid preinput type!");
         }
      }

      SaveGamePeriodic();
   }

   /// <summary>
   /// With cancel true the pending card also returns to its location; false only clears state after
   /// a finished play.
   /// </summary>
   public void CancelPlayCard(bool cancel)
   {
      Debug.Log("AppUi.CancelPlayCard() cancel=" + cancel);
      if(cancel && mInputCard != null)
      {
         CardScript cs = CardScript.Get(mInputCard);
         if(cs != null) 
            cs.ResetLoc();
      }
      mInputCard = null;
      mInputCardInputs.Clear();
      mInputCardPreinputsRequired.Clear();
   }

   /// <summary>
   /// Walks the ability tree: a triggered conditional descends into its action; a ChoiceAbility
   /// with abidx &gt;= 0 records the index as its answer and descends into that choice; a
   /// SeqAbility visits each child in order; anything else queues its pre-input if non-null. The
   /// same abidx is passed down to nested abilities, and a ChoiceAbility with abidx -1 is treated
   /// as a leaf.
   /// </summary>
   void PlayCard_InputCardAbility(GameContext ctx, CardAbility ab, int abidx)
   {
      if(ab is ConditionalAbility && (ab as ConditionalAbility).IsTriggered(ctx.card))
      {
         PlayCard_InputCardAbility(ctx, (ab as ConditionalAbility).Action, abidx);
      }
      else if(abidx >= 0 && ab is ChoiceAbility)
      {
         List<CardAbilityInput> idxList = new List<CardAbilityInput>();
         idxList.Add(new CardAbilityInput(abidx));
         mInputCardInputs.Add(ab, idxList);
         Debug.Log("Adding " + ab.GetDescription() + " to inputs");
         PlayCard_InputCardAbility(ctx, (ab as ChoiceAbility).Choices[abidx].Ability, abidx);
      }
      else if(ab is SeqAbility)
      {
         SeqAbility sab = ab as SeqAbility;
         foreach(CardAbility subab in sab.mAbilities)
         {
            PlayCard_InputCardAbility(ctx, subab, abidx);
         }
      }
      else
      {
         CardAbilityPreInput preinput = ab.GetPreInputs(ctx);

         if(preinput != null)
         {
            mInputCardPreinputsRequired.Add(preinput);
         }
      }
   }

   public void PlayCard(GameCard gc, PlayCardMode mode)
   {
      PlayCard(gc, mode, -1);
   }

   /// <summary>
   /// A non-null before-play ability switches the mode to BeforePlay first. If the chosen ability
   /// needs no input the card plays at once with the current answer dictionary; otherwise the state
   /// is reset and collection starts.
   /// </summary>
   public void PlayCard(GameCard gc, PlayCardMode mode, int abidx)
   {
      Debug.Log("AppUi.PlayCard() gc=" + gc.def.name + " mode=" + mode + " abidx=" + abidx);

      CardAbility ab = gc.def.GetAbility(mode);

      {
         if(!gc.def.beforePlayAbility.IsNull())
         {
            mode = PlayCardMode.BeforePlay;
            ab = gc.def.beforePlayAbility;
         }

         if(!ab.NeedsInput(new GameContext(gc, "play", null)))
         {
            game.PlayCard(gc, mode, mInputCardInputs);
            CancelPlayCard(false);
            SaveGamePeriodic();
            OnInput();
         }
         else
         {
            Debug.Log("PlayCard() setting up inputs");
            mInputCard = gc;
            // The card's current target location is saved before collection starts.
            mInputCardPos = CardScript.Get(gc).DestLoc;
            mInputCardMode = mode;
            mInputCardInputs.Clear();
            mInputCardPreinputsRequired.Clear();

            GameContext ctx = new GameContext(gc, mode.ToString(), null);
            PlayCard_InputCardAbility(ctx, ab, abidx);
            HandleNextInputCard();
         }
      }
   }

   /// <summary>
   /// Answer to the first pending pre-input: each selected card becomes one input, an empty
   /// selection still records an empty list, then the pre-input is removed, the selection handler
   /// popped and processing continues.
   /// </summary>
   public void SelectCards(List<GameCard> selection)
   {
      List<CardAbilityInput> idxList = new List<CardAbilityInput>();
      foreach(GameCard gc in selection)
      {
         idxList.Add(new CardAbilityInput(gc));
      }
      mInputCardInputs.Add(mInputCardPreinputsRequired[0].Ability, idxList);
      mInputCardPreinputsRequired.RemoveAt(0);

      PopInputHandler();
      HandleNextInputCard();
   }

   /// <summary>
   /// Plays the first hand card that needs no decision, waits for its animation, then scans the
   /// hand again from the start; stops once a full scan plays nothing. Input is blocked throughout.
   /// </summary>
   IEnumerator PlayAllCoroutine()
   {
      PushInputHandler(new NullInputHandler());

      // keep going until all cards are played
      while(true)
      {
         bool cardPlayed = false;

         foreach(GameCard gc in game.localPlayer.hand)
         {
            if(gc.def.IsSimplePlayCard()
                  || (gc.def.playAbility.IsAutoPlay(gc.game) && gc.def.beforePlayAbility.IsNull()))
            {
               BeginAnim(0.05f);
               game.PlayCard(gc, PlayCardMode.Play, null);
               CommitAnim();
               yield return StartCoroutine(WaitAnim());
               cardPlayed = true;
               // Leaves the foreach right after a play, so the next scan starts over on the hand
               // as it now is.
               break;
            }
         }

         if(!cardPlayed)
            break;
      }
      PopInputHandler();
      yield return null;
   }

   public void PlayAll()
   {
      // Play All is refused while the hand holds a card whose play ability is
      // ScrapHandDiscardAbility, or while the named base still has an action available; these must
      // be used by hand first.
      foreach(GameCard gc in game.currentPlayer.hand)
      {
         if(gc.def.HasPlayAbility(typeof(ScrapHandDiscardAbility)))	
         {
            ShowMessage("Please play " + gc.def.name + " first.");
            return;
         }
      }

      foreach(GameCard gc in game.currentPlayer.RealBases)
      {
         if(gc.def.name == "Recycling Station" && gc.IsActionAvailable())	
         {
            ShowMessage("Please activate " + gc.def.name + " first.");
            return;
         }
      }

      StartCoroutine(PlayAllCoroutine());
   }

   private void ReallyConcede()
   {
      game.Concede(game.localPlayer);
   }

   /// <summary>
   /// Closes the menu, then asks for confirmation only in standard input mode; OK calls
   /// ReallyConcede.
   /// </summary>
   public void Concede()
   {
      GameMenu.Find().CloseMenu();
      if(CanConcede)
      {
         InputHandler ih = new MessageBoxInputHandler(this, "Concede the game?", "OK", "Cancel", ReallyConcede);
         PushInputHandler(ih);
      }
   }

   public bool CanConcede
   {
      get
      {
         return IsStandardInputMode;
      }
   }

   public void Unzoom()
   {
      discardPlane.Unzoom();
   }

   public bool IsZoomed
   {
      get
      {
         return discardPlane.Visible;
      }
   }

   public void ZoomDiscard(GamePlayer pl)
   {
      // Only the local player's own discard on their own turn shows the live cards; every other
      // view works on copies.
      if(pl == game.localPlayer && pl == game.currentPlayer)
      {
         // zoom own player's discard in-game
         discardPlane.ZoomCards(pl.name + "'s Discard", pl.discard);
      }
      else
      {
         // create copys so they wont be enumerated during sound-effect lag
         List<GameCard> copyCards = new List<GameCard>();
         foreach(GameCard gc in pl.discard)
            copyCards.Add(new GameCard(gc));

         for(int i = 0; i < copyCards.Count; ++i)
         {
            GameCard gc = copyCards[i];
            // Copies get their own objects at the matching discard slots, so the live cards'
            // objects are left alone.
            GameObject cardObj = CreateCardGameObject(gc, GetDiscardTransform(pl, i));
            gc.gameObject = cardObj;
            cardObj.name = "ZoomDiscardCard " + i;
         }
         discardPlane.ZoomCardsModal(pl.name + "'s Discard", copyCards);
      }
   }

   /// <summary>
   /// Shows copies of the deck, plus the hand for the remote player, sorted by faction then name,
   /// so the shown order does not follow deck order.
   /// </summary>
   public void ZoomDeck(GamePlayer pl)
   {
      string title = pl.name + "'s ";
      // create copys so they wont be enumerated during sound-effect lag
      List<GameCard> copyCards = new List<GameCard>();
      foreach(GameCard gc in pl.deck)
         copyCards.Add(new GameCard(gc));
      
      if(pl == game.remotePlayer)
      {
         // also add hand
         foreach(GameCard gc in pl.hand)
            copyCards.Add(new GameCard(gc));

         title += "Deck and Hand";
      }
      else
      {
         title += "Deck";
      }

      copyCards.Sort((GameCard c1, GameCard c2) =>
                     {
                     int factC = c1.def.faction.CompareTo(c2.def.faction);
                     if(factC != 0)
                     return factC;
                     return c1.def.name.CompareTo(c2.def.name);
                     });

      for(int i = 0; i < copyCards.Count; ++i)
      {
         GameCard gc = copyCards[i];
         GameObject cardObj = CreateCardGameObject(gc, GetDeckTransform(pl, i));
         gc.gameObject = cardObj;
         cardObj.name = "ZoomDeckCard " + i;
      }
      discardPlane.ZoomCardsModal(title, copyCards);
   }

   /// <summary>
   /// Reads index 0 with no check; the setter clears the whole stack before pushing the new value.
   /// </summary>
   public InputHandler TopInputHandler
   {
      get
      {
         return mInputHandlers[0];
      }

      set
      {
         ResetInputHandlers(value);
      }
   }

   public void CardDoubleClicked(GameCard gc)
   {
      if(gc == null)
         return;

      Debug.Log("CardDoubleClicked " + gc.def.name);
      // Double-clicks during animation are ignored.
      if(!IsAnimating())
      {
         TopInputHandler.CardDoubleClicked(gc);
      }
   }

   public void CardRightClicked(GameCard gc)
   {
      Debug.Log("CardRightClicked " + gc.def.name);
      // Right-clicks during animation are ignored.
      if(!IsAnimating())
      {
         TopInputHandler.CardRightClicked(gc);
      }
   }

   public void FetchGameInfo()
   {
      // At most one fetch at a time; calls while one is pending are ignored.
      if(mFetchGameInfo == null)
      {
         mFetchGameInfo = new FetchGameInfo(game.OnlineGameId, false);
      }   
   }

   public bool IsFetchingGameInfo
   {
      get
      {
         return mFetchGameInfo != null;
      }
   }

   public bool IsNetworkBusy
   {
      get
      {
         return mFetchGameInfo != null || mCheckNextGameWww != null;
      }
   }

   /// <summary>
   /// Polls the game list for short online games only, and not while a fetch is running. A finished
   /// poll starts a fetch when exactly one game is listed and it is this player's turn or the game
   /// has ended; when the scheduled time passes, a new poll starts and the next is set.
   /// </summary>
   public void OnlineNextGameUpdate()
   {
      if(!IsOnlineShortGame)
      {
         return;
      }

      if(IsFetchingGameInfo)
      {
         // if we're already fetching the game, dont
         // bother checking since we're already there
         return;
      }

      if(mCheckNextGameWww != null && mCheckNextGameWww.isDone)
      {
         if(mCheckNextGameWww.error == null)
         {
            GameList games = new GameList(mCheckNextGameWww.text);
            if(games.Count == 1 && (games[0].IsMyTurn || games[0].IsEnded))
            {
               FetchGameInfo();
            }
            else
            {
               Debug.Log("No next game found");
            }
         }
         else
         {
            Debug.LogError("Error checking next game: " + mCheckNextGameWww.error);
         }
         mCheckNextGameWww = null;
      }

      if(mNextCheckGameTime > 0 && Time.time > mNextCheckGameTime)
      {
         Debug.Log("Checking next game");
         mCheckNextGameWww = OnlineInfoManager.Instance.GetListGamesWww(game.OnlineGameId);
         ScheduleCheckNextGame();
      }
   }

   public void ScheduleCheckNextGame()
   {
      if(!IsOnlineShortGame)
         return;

      // Next poll 10 seconds from now; at time 125.0 the next check is due at 135.0.
      mNextCheckGameTime = Time.time + 10.0f;
   }

   void OnlineUpdates()
   {
      if(!IsOnline)
         return;

      // Once a fetch completes, the error is shown or the data is passed on, and all polling state
      // is cleared, so polling stays off until ScheduleCheckNextGame runs again.
      if(mFetchGameInfo != null && mFetchGameInfo.Complete)
      {
         if(mFetchGameInfo.Error != null)
         {
            ShowMessage("Error fetching updates:" + mFetchGameInfo.Error);
         }
         else
         {
            RcvOnlineUpdate(mFetchGameInfo.Response);
         }
         mFetchGameInfo = null;
         mCheckNextGameWww = null;
         mNextCheckGameTime = -1;
      }
   }

   public void HandlePubservMessage(PubservMessage msg)
   {
      // A pushed message triggers a fetch only when both game id and turn equal the local game's.
      if(msg.GameId == game.OnlineGameId && msg.GameTurn == game.Turn)
      {
         Debug.Log("Received with match");
         FetchGameInfo();
      }
      else
      {
         Debug.Log("Received with no match turn=" + msg.GameTurn);
      }
   }

   public void GameDatSubmitted()
   {
   }

   public void GoNextGame()
   {
      // Prepares the next online game, then leaves this scene.
      OnlineMainScript.InitNextGame();
      GuiNavManager.Instance.GoBack();
   }

   /// <summary>
   /// Saves before the handler's pre-end step and before the model ends the turn.
   /// </summary>
   public void PerformEndTurn()
   {
      SaveGame();
      mEventHandler.PreEndTurn(this);
      game.EndTurn();
   }

   /// <summary>
   /// CanEndTurn returns null when nothing blocks; otherwise its reason is shown with a
   /// confirmation and OK calls PerformEndTurn.
   /// </summary>
   public void HandleEndTurn()
   {
      string reason = game.CanEndTurn();
      if(reason != null)
      {
         PushInputHandler(new MessageBoxInputHandler(this, 
                  reason + ". Continue?", "OK", "Cancel",
                  new MessageBoxInputHandler.MessageBoxHandler(PerformEndTurn)));
      }
      else
      {
         PerformEndTurn();
      }
   }

   public bool IsStandardInputMode
   {
      get
      {
         // Exact type match, so a subclass of StandardInputHandler does not count.
         return TopInputHandler.GetType() == typeof(StandardInputHandler);
      }
   }

   public string MouseZone()
   {
      // Casts a 100-unit ray from the mouse against the mouse-zone layer only, returning the hit
      // object's name or null.
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);     
      RaycastHit hit;            
      if(Physics.Raycast(ray, out hit, 100f, mMouseZoneMask))
      {
         return hit.collider.gameObject.name;
      }
      return null;
   }

   /// <summary>
   /// Each frame applies finished online fetches, advances animations, then updates the top
   /// handler. The single button becomes Play All, or End Turn once the hand is empty, when the
   /// handler allows it and nothing is zoomed or animating; Next Game when the handler offers that;
   /// otherwise it is disabled.
   /// </summary>
   void Update()
   {
      OnlineUpdates();
      ProcessAnimation();
      TopInputHandler.Update();
      if(TopInputHandler.HasPlayAll() && !IsZoomed && !IsAnimating())
      {
         if(game.currentPlayer.hand.Count == 0)
         {
            PlayAllBtn.text = "End Turn";
            PlayAllBtn.targetMessage = "HandleEndTurn";
         }
         else
         {
            PlayAllBtn.text = "Play All";
            PlayAllBtn.targetMessage = "PlayAll";
         }
         PlayAllBtn.enabled = true;
      }
      else if(TopInputHandler.HasNextGame())
      {
         PlayAllBtn.text = "Next Game";
         PlayAllBtn.targetMessage = "GoNextGame";
         PlayAllBtn.enabled = true;
      }
      else
      {
         PlayAllBtn.enabled = false;
      }

      if(Input.GetKeyDown(KeyCode.Escape))
      {
         FindObjectOfType<GameMenu>().ShowMenu();
      }
   }

   /// <summary>
   /// Runs the local player's effect stack from the front, and only on the local turn. Execute
   /// returning false stops the loop so the effect can wait; returning true continues with whatever
   /// is then at index 0.
   /// </summary>
   void HandleEffects()
   {
      GamePlayer pl = game.localPlayer;
      if(pl != game.currentPlayer)
      {
         return;
      }

      while((pl.effects.Count) > 0)
      {
         GamePlayerEffect ef = pl.effects[0];
         if(Debug.isDebugBuild) Debug.Log(string.Format("UI Handling Effect:{0} stack:{1}", ef.ToString(), string.Join(",",pl.effects.Select(e => e.ToString()).ToArray())));
         bool cont = ef.Execute(this);
         if(Debug.isDebugBuild) Debug.Log(string.Format("UI Handled Effect:{0} ret:{1} stack:{2}", ef.ToString(), cont, string.Join(",",pl.effects.Select(e => e.ToString()).ToArray())));
         if(!cont)
            break;
      }
   }

   public void OnInput()
   {
      // Entry point after each player action; once the game has ended no further effects run.
      if(!game.IsEnded)
      {
         HandleEffects();
      }
   }
}
