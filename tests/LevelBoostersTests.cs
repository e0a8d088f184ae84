/*
 * Plays level boosters end to end, each scenario in a fresh game start through GamePlayer.Run:
 * start boosters picked in the start box and placed on the board, the square and colour bombs, the
 * spoon from the bottom bar, buying boosters and extra moves with diamonds, starting without
 * lives, and the win reward. Scenarios enter a level through PlayLevelTests, then read the board
 * through Cells, which flattens the grid and skips null cells, and Bombs, which lists bomb
 * subtypes sorted so placed boosters compare in a fixed order. EnterLevel puts the first target
 * out of reach and Swap picks a plain match, so a move spends a turn without winning or making a
 * bomb.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelBoostersTests {
    [Fact]
    public void StartLevel_StartBoxWithStartBoosterSpendsLifeAndPlacesBooster() {
        GamePlayer.Run(StartLevelWithBooster);
    }

    private static void StartLevelWithBooster() {
        GamePlayer.Launch();
        // Seeding Unity's random generator with 1 makes the draws that follow repeat from run to
        // run.
        UnityEngine.Random.InitState(1);
        UserModel user = GameManager.Instance.User;
        int lives = user.EnergyStatus.Energy;
        int stripes = user.GetStartProp(StartPropType.Stripe);

        GamePlayer.Tap(HopEnvController.Current.uiRoot, "MapUINormal/ButtonPlay");
        GamePlayer.Shown<LevelStart>();
        GamePlayer.RunFrames(1);
        // props[0] is the stripe start booster: once it is selected the stripe count drops by one,
        // and with none left the same tap opens the buy box.
        EventSystem.Tap(LevelStart.Current.props[0].gameObject);
        EventSystem.Tap(LevelStart.Current.buttonPlay.gameObject);
        // The life is taken at the tap on Play, before the level scene is up.
        Assert.Equal(lives - 1, user.EnergyStatus.Energy);
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current != null && LevelController.Current.PlayStep == LevelPlayStep.Playing, 20));
        // The stripe count falls only once the level is playing and the booster is placed, so it
        // is awaited rather than read at once.
        Assert.True(GamePlayer.RunUntil(() => user.GetStartProp(StartPropType.Stripe) == stripes - 1, 20));
        GamePlayer.RunFrames(30);
        // One stripe booster places two bombs; the expected list is in the sorted order Bombs
        // returns.
        Assert.Equal(new List<int> { (int)BombType.Horizontal, (int)BombType.Vertical }, Bombs());

        // Swapped along its row, the horizontal stripe clears the row.
        CellModel bomb = Cells().Find(cell => cell.HasElement() && cell.element.type == ElementType.Bomb && cell.element.subType == (int)BombType.Horizontal);
        GridModel grid = LevelController.Current.level.currentGrid;
        // GetActiveCellAt gives null where no active cell is, so the partner is the right
        // neighbour, else the left one, and the swap stays along the bomb's row.
        CellModel next = grid.GetActiveCellAt(bomb.row, bomb.col + 1) ?? grid.GetActiveCellAt(bomb.row, bomb.col - 1);
        // The row's pieces are taken before the drag; afterwards none of these same objects may be
        // left in that row, while pieces falling in are new objects.
        List<ElementModel> row = Cells().FindAll(cell => cell.row == bomb.row).ConvertAll(cell => cell.element);
        PlayLevelTests.Drag(bomb, next);
        // Waits until the board takes input again or play has left Playing, for at most 20
        // seconds.
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current.IsOperatable() || LevelController.Current.PlayStep != LevelPlayStep.Playing, 20));
        Assert.DoesNotContain(Cells(), cell => cell.row == bomb.row && row.Contains(cell.element));
    }

    [Fact]
    public void StartBooster_SquarePropPlacesCrossBombThatBlastsAroundItForOneMove() {
        GamePlayer.Run(SquareBooster);
    }

    // LevelController.UseStartProps places the square start prop as bomb subtype 6; swapped, it blasts the 5x5 around it (ElimSquareNoColorCmd, power 2).
    private static void SquareBooster() {
        PlayLevelTests.EnterLevel(1, 0, null, 1);
        LevelController.Current.level.targets[0].AddNumReq(1000);
        // Exactly one bomb, the square booster, must be on the board before the swap.
        Assert.True(GamePlayer.RunUntil(() => Bombs().Count == 1 && LevelController.Current.IsOperatable(), 20));
        Assert.Equal(new List<int> { (int)BombType.Cross }, Bombs());
        CellModel bomb = Cells().Find(cell => cell.HasElement() && cell.element.type == ElementType.Bomb);
        // The element's view must show the cross skin, not only the model's subtype.
        Assert.Equal("bomb_cross", LevelController.Current.currGridView.GetElement(bomb.element).anim.Skeleton.SkinName);
        GridModel grid = LevelController.Current.level.currentGrid;
        CellModel next = grid.GetActiveCellAt(bomb.row, bomb.col + 1) ?? grid.GetActiveCellAt(bomb.row, bomb.col - 1);
        // Takes every piece in the 3x3 around the partner cell, where the bomb lands; with the
        // partner at (4,5) that is rows 3 to 5 and columns 4 to 6.
        List<ElementModel> around = Cells().FindAll(cell => cell.HasElement() && System.Math.Abs(cell.row - next.row) <= 1 && System.Math.Abs(cell.col - next.col) <= 1).ConvertAll(cell => cell.element);
        int moves = LevelController.Current.level.moves;
        PlayLevelTests.Drag(bomb, next);
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current.IsOperatable(), 20));
        Assert.DoesNotContain(Cells(), cell => around.Contains(cell.element));
        // The blast spends exactly one move.
        Assert.Equal(moves - 1, LevelController.Current.level.moves);
    }

    [Fact]
    public void Booster_ColourBombSwappedClearsEveryPieceOfTheOtherColour() {
        GamePlayer.Run(ColourBomb);
    }

    // StartPropConf: the colour bomb is a start booster from level 2. A piece under a pretzel breaks the pretzel instead.
    private static void ColourBomb() {
        PlayLevelTests.EnterLevel(2, 2, new[] { 1, 2, 3 }, 2);
        Assert.True(GamePlayer.RunUntil(() => Bombs().Contains((int)BombType.Color) && LevelController.Current.IsOperatable(), 20));
        CellModel bomb = Cells().Find(cell => cell.HasElement() && cell.element.subType == (int)BombType.Color);
        GridModel grid = LevelController.Current.level.currentGrid;
        CellModel next = grid.GetActiveCellAt(bomb.row, bomb.col + 1) ?? grid.GetActiveCellAt(bomb.row, bomb.col - 1);
        // Pieces under an obstacle are left out of the set, as the blast breaks the obstacle and
        // may leave the piece.
        List<ElementModel> colour = Cells().FindAll(cell => cell.HasElement() && !cell.HasObstacle() && cell.element.color == next.element.color).ConvertAll(cell => cell.element);
        PlayLevelTests.Drag(bomb, next);
        Assert.True(GamePlayer.RunUntil(() => LevelController.Current.IsOperatable(), 20));
        Assert.DoesNotContain(Cells(), cell => colour.Contains(cell.element));
        // The colour bomb is used up by the swap.
        Assert.DoesNotContain((int)BombType.Color, Bombs());
    }

    [Fact]
    public void StartLevel_NoLivesLeftOpensLivesBoxAndStaysOnMap() {
        GamePlayer.Run(StartLevelWithoutLives);
    }

    private static void StartLevelWithoutLives() {
        GamePlayer.Launch();
        EnergyStatus lives = GameManager.Instance.User.EnergyStatus;
        // Reducing by the current count brings the lives to exactly 0.
        lives.ReduceEnergy(lives.Energy);
        PlayLevelTests.OpenStartBox(1);

        EventSystem.Tap(LevelStart.Current.buttonPlay.gameObject);
        EnergyBox box = null;
        // The lives box must be up and the start box hidden at the same time.
        Assert.True(GamePlayer.RunUntil(() => (box = Object.FindObjectOfType<EnergyBox>()) != null && box.gameObject.activeSelf && !LevelStart.Current.gameObject.activeSelf, 10));
        // Sixty more frames give any scene change time to begin; the map must still be active,
        // LevelScene never loaded and no life taken.
        GamePlayer.RunFrames(60);
        Assert.True(GameManager.Instance.isMapScene());
        Assert.False(SceneManager.GetSceneByName("LevelScene").isLoaded);
        Assert.Equal(0, lives.Energy);
    }

    [Fact]
    public void StartBooster_NoneLeftBuysPackForDiamondsAndBackToStartBox() {
        GamePlayer.Run(BuyStartBooster);
    }

    private static void BuyStartBooster() {
        GamePlayer.Launch();
        UserModel user = GameManager.Instance.User;
        // Spends the whole stripe stock, so the booster tap below opens the buy box instead of
        // selecting the booster.
        user.ReduceStartProp(StartPropType.Stripe, user.GetStartProp(StartPropType.Stripe), TrackGotSource.none);
        int cash = user.Cash;
        PlayLevelTests.OpenStartBox(1);
        GamePlayer.RunFrames(1);

        EventSystem.Tap(LevelStart.Current.props[0].gameObject);
        PropBuyBox box = GamePlayer.Shown<PropBuyBox>();
        // The start box hides while the buy box is up and comes back once it closes.
        Assert.False(LevelStart.Current.gameObject.activeSelf);
        GamePlayer.Tap(box, "Buy");
        // PropPay row 1: three stripes for 30 diamonds.
        Assert.Equal(cash - 30, user.Cash);
        Assert.Equal(3, user.GetStartProp(StartPropType.Stripe));
        Assert.True(GamePlayer.RunUntil(() => LevelStart.Current.gameObject.activeSelf && !box.gameObject.activeSelf, 10));
        // The bought booster comes back unselected.
        Assert.Empty(GameManager.Instance.SelectedStartPropDict);
    }

    [Fact]
    public void Booster_SpoonFromBottomBarBreaksTappedPieceAndIsSpent() {
        GamePlayer.Run(UseSpoon);
    }

    private static void UseSpoon() {
        EnterLevel(1);
        UserModel user = GameManager.Instance.User;
        int spoons = user.GetProp(PropsType.Spoon);
        // The test relies on the player's starting stock holding a spoon.
        Assert.True(spoons > 0);
        CellModel cell = LevelController.Current.level.currentGrid.GetActiveCellAt(4, 4);
        // The piece is kept to tell when the cell holds a different element after the spoon.
        ElementModel piece = cell.element;

        EventSystem.Tap(LevelBottomBar.Current.GetItem(PropsType.Spoon).gameObject);
        PlayLevelTests.Press(cell);
        PlayLevelTests.Release();
        // The spoon is spent as soon as the release lands, before the board settles.
        Assert.Equal(spoons - 1, user.GetProp(PropsType.Spoon));
        Assert.True(GamePlayer.RunUntil(() => cell.element != piece && LevelController.Current.IsOperatable(), 20));
        // Using the spoon spends no move: moves still equal the level config's.
        Assert.Equal(LevelController.Current.conf.moves, LevelController.Current.level.moves);
    }

    [Fact]
    public void AddMoves_OutOfMovesBuysFiveMoreForDiamonds_SecondTimeCostsMoreAndBringsStripeBooster() {
        GamePlayer.Run(BuyFiveMovesTwice);
    }

    private static void BuyFiveMovesTwice() {
        EnterLevel(1);
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        LevelController level = LevelController.Current;
        AddFiveStep box = RunOutOfMoves();
        // After the last move the level is Ended with 0 moves while the box is up.
        Assert.Equal(0, level.level.moves);
        Assert.Equal(LevelPlayStep.Ended, level.PlayStep);

        GamePlayer.Tap(box, "Buy");
        // AddMoves row 1: five moves for 10 diamonds.
        Assert.Equal(cash - 10, user.Cash);
        Assert.True(GamePlayer.RunUntil(() => level.PlayStep == LevelPlayStep.Playing, 20));
        Assert.Equal(5, level.level.moves);
        Assert.True(GamePlayer.RunUntil(() => level.IsOperatable(), 20));
        // The first purchase brings moves only, no bombs.
        Assert.Empty(Bombs());
        // Cash is read again so the second price is measured on its own.
        cash = user.Cash;

        GamePlayer.Tap(RunOutOfMoves(), "Buy");
        // AddMoves row 2: five moves and a stripe booster for 20 diamonds.
        Assert.Equal(cash - 20, user.Cash);
        Assert.True(GamePlayer.RunUntil(() => level.PlayStep == LevelPlayStep.Playing && Bombs().Count == 2, 20));
        Assert.Equal(new List<int> { (int)BombType.Horizontal, (int)BombType.Vertical }, Bombs());
    }

    // Plays the last move and waits for the out-of-moves box to be up.
    private static AddFiveStep RunOutOfMoves() {
        // Forcing a single move left makes the next swap the last one.
        LevelController.Current.level.moves = 1;
        Swap();
        return GamePlayer.Shown<AddFiveStep>();
    }

    [Fact]
    public void WinReward_LastTargetCollectedPaysStarAndCoinsThenMapBringsUnlockedBooster() {
        GamePlayer.Run(WinLevel);
    }

    private static void WinLevel() {
        EnterLevel(1);
        UserModel user = GameManager.Instance.User;
        int cash = user.Cash;
        int stars = user.StarInfo.Star;
        LevelController level = LevelController.Current;
        TargetModel target = level.level.targets[0];
        target.AddNumElim(target.GetRemainNum());
        level.level.moves = 1;
        Swap();
        UILevelReward reward = GamePlayer.Shown<UILevelReward>();
        int coins = LevelTopBar.Current.CoinReward;
        Assert.True(coins > 0);
        // The coins are already paid when the win box shows, before any tap.
        Assert.Equal(cash + coins, user.Cash);
        Assert.Equal(stars + 1, user.StarInfo.Star);
        Assert.True(GameManager.Instance.CurrLevelStatus.IsPass);

        // The reward box's click is repeated on every check until the map scene is active, within
        // 30 seconds.
        Assert.True(GamePlayer.RunUntil(() => { reward.OnClick(reward.gameObject); return GameManager.Instance.isMapScene(); }, 30));

        // StartPropConf: the colour bomb unlocks at level 2, so passing level 1 brings its claim box.
        PropClaimBox claim = GamePlayer.Shown<PropClaimBox>();
        // The title's lang key names which booster the claim box is for.
        Assert.Equal("startProp.name.ColorBomb", claim.titleText.langKey);
        GamePlayer.Tap(claim, "Claim");
        Assert.True(GamePlayer.RunUntil(() => !claim.gameObject.activeSelf, 10));
    }

    // Plays the level from the map's start box. The target is put out of reach, so that no cascade wins the level by chance.
    private static void EnterLevel(int level) {
        PlayLevelTests.EnterLevel(level);
        LevelController.Current.level.targets[0].AddNumReq(1000);
    }

    // The subtypes of the bombs on the board, in order.
    private static List<int> Bombs() {
        // Every element of the Bomb type counts, whatever its subtype; sorting makes the order
        // independent of board position.
        List<int> bombs = Cells().FindAll(cell => cell.HasElement() && cell.element.type == ElementType.Bomb).ConvertAll(cell => cell.element.subType);
        bombs.Sort();
        return bombs;
    }

    private static List<CellModel> Cells() {
        // Rows may hold null cells, where the board has no cell; they are skipped.
        return LevelController.Current.level.currentGrid.cells.SelectMany(row => row).Where(cell => cell != null).ToList();
    }

    // A drag that swaps two plain pieces into a match that makes no special piece.
    private static void Swap() {
        GridModel grid = LevelController.Current.level.currentGrid;
        // Takes the first pair in the engine's list where neither piece is a bomb; a null match
        // info means that side makes no match, which is allowed.
        SwapablePair pair = Engine.Instance.GetAllSwapablePairs(grid.activeRange).Find(p =>
            !p.activeCell.element.isBomb && !p.passiveCell.element.isBomb
            && (p.activeMatchInfo == null || p.activeMatchInfo.complex == null)
            && (p.passiveMatchInfo == null || p.passiveMatchInfo.complex == null));
        PlayLevelTests.Drag(pair.activeCell, pair.passiveCell);
    }

}
