/*
 * Tuning constants for the match board: animation durations and delays, movement speeds and
 * accelerations, prop timings, and flags that decide whether matches, explosions, destruction and
 * spoon props also hit the triggering cell or neighbouring tiles. GameConfig's other files read
 * some of them directly, such as PLAY_NAME_KEY in FormateString.
 */
using UnityEngine;

public partial class GameConfig
{

	/// <summary>
	/// Object key whose name FormateString substitutes for the &lt;P0&gt; placeholder, looked up
	/// through UserModel.GetObjectName.
	/// </summary>
	public const string PLAY_NAME_KEY = "P0";

	public const string CONF_CRY_KEY = "YOUR_CONF_KEY";

	//道具配置参数
	public const float PARTICLE_ZOREDER = -10f;
	public const int DEFAULT_MAX_VISIBLE_ROWS = 9;
	public const int DEFAULT_MAX_VISIBLE_COLS = 12;
	
	//移动
	
	//图块交换动画时长 与速度
	public const float SWAP_TIME = 0.167f;
	
	//交换时是否有变化
	public const float SWAP_SCALE = 1.3f;
	
	//复合图块的聚合时间
	public const float COMPLEX_GATHER_TIME = 0.1f;
	
	//图块消除时闪烁
	public const float ELIMINATE_TIME = 0.334f;

	//功能道具消除时闪烁
	public const float GIFT_ELIMINATE_TIME = 0;
	
	//普通复合图块的碰撞时间
	public const float COMPLEX_COMBIN_TIME = 0.7f;
	
	public const float COLOR_PROP_DELAY_TIME = 1.55f; 
	
	//4个方块相接后，总的动画时间
	public const float COMPLEX_SQUAREMATCH_TIME = 0.18f;
	
	//条纹方块爆炸接受延时
	public const float SQUARE_EXPLODE_RECV_DELAY = 0.5f; 

	//飞虫接受延时
	public const float FLYMOB_RECV_DELAY = 0.35F;

	//捕鼠盒接受延时
	public const float MICEBOX_RECV_DELAY = 0.5f;

	//复古箱接受延时
	public const float ANTIQUEBOX_RECV_DELAY = 0.35F;

	//爆竹延时
	public const float FIREWORK_RECV_DELAY = 1.25f;

	//功能道具受击聚合延时
	public const float GIFT_GATHER_TIME = 0.15f;
	
	//条纹方块在全屏复合后条纹变为4倍,并且每帧有0.2秒的条纹爆炸动画;下面的时间间隔恰好是0.2秒，为了配合条纹方块自身的爆炸动画
	//由于引入帧率无关的设计，所以该变量定义为时间
	public const float SQUARE_STRIP_DELAY = 0.2f;
	
	//清理障碍块是上下左右爆出
	public const float SPRAWL_JAM_INTERVAL = 0.1f;
	
	//条纹方块爆炸点间隔
	public const float STRIPED_EXPLODE_INTERVAL = 0.05f;
	
	//方块消除的时间
	public const float SQUARE_EXPLODE_TIME = 0.016666668f;
	
	//条纹方块爆炸的时间
	public const float SQUARE_STRIP_EXPLODE_TIME = 0.016666668f;
	
	//大方块消除的时间
	public const float BIG_SQUARE_EXPLODE_TIME = 0.016666668f;
	
	//把颜色球顺序消掉的间隔时间
	public const float COLOR_WITH_COLOR_INTERVAL = 0.03f;
	//颜色球触发后的延迟
	public const float COLOR_TRIGGER_INTERVAL = 0.2f;
	//颜色球的拖尾时间
	public const float COLOR_START_TRAIL_INTERVAL = 0.05f;
	//颜色球最大拖尾间隔
	public const float JAMMING_TIME_MAX_TRIGGER_INTERVAL = 0.7f;
	//颜色球最小拖尾间隔
	public const float JAMMING_TIME_MIN_TRIGGER_INTERVAL = 0.1f;
	
	//颜色球飞行时间
	public const float COLOR_TRAIL_FLY_TIME = 0.2f;
	//颜色球爆炸时间
	public const float COLOR_EXPLODE_TIME = 0.2f;
	public const float COLOR_DELAY_TIME = 0.6f;
	public const float JAMMING_TIME_DURATION = 2.1f;
	
	//helper
	public const float DYE_TRIGGER_INTERVAL			 = 0.05f;
	public const float DYE_BUBBLE_SPLASH_TIME 		 = 0.5f;
	public const float DYE_EXPLODE_TIME			= 0.2f;
	public const float DYE_DELAY_TIME				 = 0.1f;
	
	//消除4个变强的图块
	public const float FORM_BOMB_TIME = 0.167f;
	
	//移动过程
	//复合图块往空格移动的速度	
	public const float MOVE_SPEED = 3.3f;
	public const float MOVE_SPEED_MAX = 18f;

	//复合图块往空格移动的加速度
	public const float MOVE_ACCELERATION = 28f;

	// out of view accceleration
	public const float MOVE_ACCELERATION_OUT_OF_VIEW = 8f;
	
	//当水泡下落时，增加一个曲线运动，时间long many
	public const float BUBBLE_MOVE_SPEED = 4;	//每秒移动多少个单位格	
	public const float ANIM_BUBBLE_MOVE_TIME = 0.467f;	//全局定义的一个移动延时
	public const float CONVEYOR_MOVE_SPEED = 6f;
	public const float MOVE_END_CHECK_DELAY = 0.083333336f;

	public const float ITEM_FLY_TO_TARGET = 0.8f;
	
	
	public const float PROP_SPOON_TIME = 1.3f; 
	public const float PROP_CROSS_TIME = 0.8f; 
	public const float PROP_COLOR_TIME = 0.4f; 
	public const float PROP_ADD_5_MOVES = 0.1f;
	
	//触发的一方是否使用本格的触发方向(上下左右)，为true则只会影响到其他块，false则触发方的本格也会受影响
	public const bool MATCH_TRIGGER_SIDEELIM = true;
	public const bool EXPLOSION_TRIGGER_SIDEELIM = true;
	/// <summary>
	/// Unlike the other three trigger flags, this one is false, so by the rule above a destruction
	/// also affects the triggering cell itself.
	/// </summary>
	public const bool DESTRUCT_TRIGGER_SIDEELIM = false;
	public const bool SPOON_TRIGGER_SIDEELIM = true;
	
	//图块在检查消除时，是否会连带发生本格的消除
	public const bool CRUSH_WHEN_ELIMINATED = true;
	//当相邻的方块被消除时，是否发生联动消除
	public const bool CRUSH_WHEN_SIDEELIMED = false;
	
	//debug tools
	public const bool DEBUG_MOVE_INFO = false;
	
	public const float BOMB_SQUARE_SECOND_DELAY = 0.3f;
}
