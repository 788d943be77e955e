/*
 * Runs one battle unit: it walks across the field, picks and casts skills on its own timer, takes
 * hits, heals, dies and shows buff visuals. Update drives everything each frame while the unit is
 * neither paused nor dead. Movement, attack timing, lane, cooldowns, buffs, big-skill readiness,
 * trigger skill and crowding checks run in that order, the last few on half-second throttles.
 * Movement and attack share the isAnimation bitmask, and the attacking flag holds off the next
 * skill until the bone animation calls AttackEnd. Animation events arrive in ReceiveMessage, where
 * "hit" tags deal damage through unitRoot and "sound" tags play audio. Awake must run before
 * SetSkill, and SetSkill needs heroFightInfo and unitRoot already assigned.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Holoville.HOTween;

using SmoothMoves;
/// <summary>
/// Gets animation events through IAnimationReceiver because Awake attaches it to the sprite's
/// BoneAnimationUnit.
/// </summary>
public class Hero : MonoBehaviour, IAnimationReceiver
{
	/// <summary>
	/// Callback for the end of a move; MoveAnimation passes back the key that was given to MoveTo,
	/// so one handler can tell several arriving units apart.
	/// </summary>
	public delegate void HeroHandler(Hero u, ushort hkey);

    public GameObject unitSprite = null;

    /// <summary>
    /// Seconds the attack timer must exceed before the next skill; SetSkill overwrites it with
    /// att_speed * 0.001, so att_speed 1500 gives 1.5 seconds.
    /// </summary>
    [HideInInspector]
	public float attackAnimationTime = 3f;

	/// <summary>
	/// Bit flag inside isAnimation marking "wants to attack"; 32 and 512 are distinct bits, so both
	/// states can be held at once.
	/// </summary>
	protected readonly int isAttackAnimation = 32;
	protected BoneAnimationUnit unitSpriteAnimation = null;
	/// <summary>
	/// Bitmask of active actions. Comparing it with == isMoveAnimation means "moving and not
	/// wanting to attack", which is how TriggerHandler, ChangeMoveSpeed and updatePlayerRow tell a
	/// pure walk apart.
	/// </summary>
	protected int isAnimation = 0;
	
	private readonly int isMoveAnimation = 512;
	/// <summary>
	/// True from the start of a skill animation until AttackEnd or StopAction; while true,
	/// AttackAnimation neither counts time nor picks a new skill.
	/// </summary>
	private bool attacking = false;
	/// <summary>
	/// Elapsed and total seconds of the current walk; MoveAnimation divides one by the other to get
	/// the lerp rate.
	/// </summary>
	private float moveAnimationTimer = 0f;
	private float moveAnimationTime = 0f;
	/// <summary>
	/// Time since the last attack ended. AttackEnd seeds it with the callback time instead of zero,
	/// so leftover animation time counts toward the next attack.
	/// </summary>
	private float attackAnimationTimer = 0f;

	/// <summary>
	/// Throttle accumulators for the half-second checks in updatePlayerRow, updateUseBigSkill,
	/// updateTriggerSkill and updateOverlap.
	/// </summary>
	private float updateRowTimer = 0f;
	private float updateBigTimer = 0f;
	private float updateTriggerTimer = 0f;
	private float updateOverlapTimer = 0f;

	/// <summary>
	/// Kept with handlerKey so ChangeMoveSpeed can restart the same walk with the same callback and
	/// key.
	/// </summary>
	private HeroHandler finishMove;
	private ushort handlerKey = 0;

    [HideInInspector]
    public int moveSpeed = 100;
	private Hero currentTarget = null;

	private ArrayList attackTargets = new ArrayList();
	private List<SkillCountDown> skillCds = null;

	/// <summary>
	/// Opening skill id; while it is set and attackCount is zero, MoveTo runs the scripted entrance
	/// instead of walking.
	/// </summary>
	private int startSkill = 0;
	private int defaultSkill = 0;
	private int largeSkill = 0;
	private int currentSkill = 0;
	/// <summary>
	/// Number of chained skills, set only by UseOpenFristSkill; when nonzero, AttackEnd does not
	/// look for a new target.
	/// </summary>
	private int conSkill = 0;
    private int triggerSkill = 0;
	/// <summary>
	/// The same SkillCountDown object built for triggerSkill in SetSkill; it only counts down if it
	/// is also in skillCds, because updateSkillCd ticks only that list.
	/// </summary>
	private SkillCountDown triggerCd = null;

	/// <summary>
	/// One halo buff per halo id; AddHaloBuff ignores repeats and RemoveHaloBuff drops the entry
	/// after calling Remove.
	/// </summary>
	private Dictionary<int, HaloBuff> haloBuffs = new Dictionary<int, HaloBuff>();
	/// <summary>
	/// Facing; 1 leaves the transform unrotated and any other value mirrors it 180 degrees about Y.
	/// </summary>
	private int dir = -1;

	/// <summary>
	/// Lane from 1 to 6 along x, recomputed by updateRow from the battle manager's area boundaries.
	/// </summary>
	private int row = 1;

    [HideInInspector]
	public int initY = 0;

	/// <summary>
	/// Mirror of transform.localPosition, kept in step by the DefaultPosition setter.
	/// </summary>
	private Vector3 defaultPosition = Vector3.zero;
	private Vector3 startMovePos;
	private Vector3 endMovePos;

	/// <summary>
	/// hp has no upper bound on most heal paths; mp is clamped to 0..1000 by AddMp, and 1000 is the
	/// full gauge the big skill needs.
	/// </summary>
	private int hp = 0;
	private int mp = 0;
	private bool isDy = false;
    private GameObject hitObj = null;

    /// <summary>
    /// Last spawned Baodian1 effect from ReceiveAttack; locals named baodian elsewhere refer to the
    /// "fumo" child instead.
    /// </summary>
    private EffectUnit baodian = null;

	[HideInInspector]
	public BattleSceneObject unitRoot = null;
    [HideInInspector]
    public List<IBuff> buffList = null;
	/// <summary>
	/// Knock-up tween sequence from SetAttFly, paused and resumed by Pause.
	/// </summary>
	private Sequence mySequence = null;
	/// <summary>
	/// Child effects keyed by game object name, filled in Awake; Dictionary.Add throws on a second
	/// child with the same name, so names must be unique.
	/// </summary>
	private Dictionary<string,EffectUnit> effectChilds = new Dictionary<string,EffectUnit>();
	/// <summary>
	/// Effects of the skill currently playing; Pause, playSkillEffect and StopAction walk this
	/// list.
	/// </summary>
	private List<EffectUnit> playEffects = new List<EffectUnit>();
	/// <summary>
	/// Most recent skill or big-skill release effect spawned by getReleaseEffect; Pause freezes and
	/// resumes it.
	/// </summary>
	private EffectUnit releaseEffect = null;
	private EffectUnit bossEffectUnit = null;
	private HpUnit hpUnit = null;
	/// <summary>
	/// Status icon objects keyed by buff id; the Set* state methods use fixed ids so each icon
	/// appears only once.
	/// </summary>
	private Dictionary<int, GameObject> buffObjList = new Dictionary<int, GameObject>();
	private string currentSound;
	/// <summary>
	/// Name of the effect pair now playing; Pause resumes only effects whose ename equals it or it
	/// plus "s".
	/// </summary>
	private string currentEffect;
    
    [HideInInspector]
    public List<int> haloSkills = new List<int>();
    [HideInInspector]
	public int id;
	[HideInInspector]
	public ushort group;
    [HideInInspector]
	public int attackCount = 0;
    [HideInInspector]
	public int hitCount = 0;
	[HideInInspector]
	public int index = 0;
    [HideInInspector]
	public int seq = 0;
	[HideInInspector]
	public HeroFightInfo heroFightInfo;
	[HideInInspector]
	public UIBattleHero uiHero;
	[HideInInspector]
	public bool isUseBig = false;
    [HideInInspector]
    public bool isBigAttack = false;
	[HideInInspector]
	public List<int> buffState;
	[HideInInspector]
	public List<Buff> damageBuffList = new List<Buff>();
	[HideInInspector]
	public float totalDamage = 0;
	[HideInInspector]
	public int CurrentDamage = 0;
    [HideInInspector]
    public int cloneType = 0; //分身类型 1吃4 2吃8
	private  bool pause = false;
    #region 属性
	/// <summary>
	/// The setter also moves the transform, which is why HOTween tweens target the
	/// "DefaultPosition" property to move the unit.
	/// </summary>
	public Vector3 DefaultPosition
	{
		get { return defaultPosition; }
		set
		{
            gameObject.transform.localPosition = value;
			defaultPosition = value;
		}
	}

	/// <summary>
	/// Pausing freezes the sprite animation, release effect, skill effects while attacking, buff
	/// icon effects, HOTween tweens registered on this game object and the knock-up sequence.
	/// </summary>
	public bool Pause
	{
		get{
            return pause;
		}
		set{
			if (value){
				unitSpriteAnimation.Pause();
				if(releaseEffect != null)
					releaseEffect.Pause();
				if (attacking) {
					foreach (EffectUnit effect in playEffects) {
						effect.Pause ();
					}
				}
				
				stopBuffObj(true);
				HOTween.Pause(gameObject);
				if(mySequence != null)
					mySequence.Pause();
			}else if (pause){
				unitSpriteAnimation.GoOn();
				if(releaseEffect != null)
					releaseEffect.Resume();
				if (attacking) {
					foreach (EffectUnit effect in playEffects) {
						if(effect.gameObject.activeSelf){
							// Only active effects belonging to the current skill come back, so
							// effects from an earlier skill left in playEffects stay frozen.
							if(currentEffect == effect.ename || currentEffect+"s" == effect.ename)
								effect.Resume ();
						}
					}
				}
				
				stopBuffObj(false);
				HOTween.Play(gameObject);
				if(mySequence != null)
					mySequence.Play();
			}
		    pause = value;
		}
	}

	public bool IsAttacking
	{
		get { return attacking; }
	}

	public bool IsDy
	{
		get { return isDy; }
	}

	public int Row
	{
		get { return row; }
	}

	public int Hp
	{
		get { return hp; }
	}

	public int Mp
	{
		get { return mp; }
	}

	public int Dir
	{
		get { return dir; }
		// The "fumo" effect's z flips between -1 and 1 with the facing so it stays on the same
		// visual side once the body is mirrored.
		set
		{
			// Local lookup of the "fumo" child; it hides the baodian field inside this setter.
			EffectUnit baodian = getEffectByName("fumo");

			if (baodian != null && baodian.gameObject.activeInHierarchy)
			{
				Vector3 po = baodian.transform.localPosition;
				if (value == 1)
				{
					po.z = -1f;
				}
				else
				{
					po.z = 1f;
				}
				baodian.transform.localPosition = po;
			}

			if (value == 1)
			{
				transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, 0f));
			}
			else
			{
				transform.localRotation = Quaternion.Euler(new Vector3(0f, 180f, 0f));
			}
			dir = value;

		}
	}
    #endregion
    #region 创建一些信息
    /// <summary>
    /// Caches the bone animation and registers this unit for its events before any skill or move
    /// code runs.
    /// </summary>
    private void Awake()
	{
		unitSpriteAnimation = unitSprite.GetComponent<BoneAnimationUnit>();
		unitSpriteAnimation.AttachReceiver(this);

		EffectUnit[] effects = this.GetComponentsInChildren<EffectUnit>();

        for (int i = 0; i < effects.Length; i++)
        {
            // "fumo" and "bigattack" start hidden; UseLargeSkill turns "fumo" on and AttackEnd or
            // StopAction hide it again.
            if (effects[i].transform.gameObject.name == "fumo" || effects[i].transform.gameObject.name == "bigattack")
            {
                effects[i].gameObject.SetActive(false);
            }
            // ename is set to the object name because playSkillEffect and Pause match effects by
            // that string.
            effects[i].ename = effects[i].transform.gameObject.name;
            effectChilds.Add(effects[i].transform.gameObject.name, effects[i]);
        }

		// Fresh lists per unit; ReceiveAttack, isUseSkill and updateBuff read them without null
		// checks.
		buffList = new List<IBuff>();
		buffState = new List<int>();
		
		damageBuffList = new List<Buff>();
	}

	/// <summary>
	/// Loads speed, attack interval and skills from heroFightInfo. skills[0] is the normal attack
	/// and skills[1] the big skill, so the array needs at least two entries.
	/// </summary>
	public void SetSkill()
	{
		
		this.currentEffect = "skill1";
        moveSpeed = this.heroFightInfo.heroData.speed;
		
        attackAnimationTime = this.heroFightInfo.heroData.att_speed * 0.001f;
		// Starting at 3 lets the first attack fire as soon as the attack bit is set whenever the
		// interval is under 3 seconds, e.g. 1.5.
		this.attackAnimationTimer = 3f;

		skillCds = new List<SkillCountDown>();


		int[] skills = this.heroFightInfo.skills;
		isDy = false;
		defaultSkill = skills[0];
		largeSkill = skills[1];

		for (int i = 0; i < skills.Length; i++)
		{
			// Only ids above 1000 other than the normal attack get a countdown, and the same id
			// listed twice gets two.
			if (skills[i] > 1000 && this.defaultSkill != skills[i])
			{
				SkillCountDown cd = new SkillCountDown();
				cd.id = skills[i];
				SkillLvConfigInfo info = mySingleton<MySkillManager>.Instance.GetSkillConfig(cd.id);
				cd.maxTime = info.config.cd;
				// remainTime 0 means ready; SkillCountDown.ResetCd sets it back to maxTime after a
				// cast.
				cd.remainTime = 0f;
				// Position in the skills array, later used for the animation name and sound: an
				// entry at skills[2] plays "skill2" with sounds[1].
				cd.index = i;
				// Only is_big 2 skills that are neither passive nor halo can be chosen by
				// getUseSkill; trigger skills may get in and are skipped there.
				if (info.config.is_big == 2 && info.config.type != (int)SkillType.Passive && info.config.type != (int)SkillType.Halo)
				{
					skillCds.Add(cd);
				}
				
				if (info.config.type == (int)SkillType.Halo)
				{
                    haloSkills.Add(info.id);
					// Halo skills are handed to the battle root with this unit's group instead of
					// being cast.
					unitRoot.AddHaloSkill(info, group);
				}

				if (info.config.type == (int)SkillType.Opening)
				{
					startSkill = info.id;
				}

				if (info.config.type == (int)SkillType.Trigger)
				{
					triggerSkill = info.id;
					triggerCd = cd;
				}
			}
		}
	}

	/// <summary>
	/// Makes every cooldown ready and zeroes the counters. attackCount 0 re-enables skill_first in
	/// getUseSkill and the entrance path in MoveTo.
	/// </summary>
	public void ResetSkillCd()
	{
		attackCount = 0;
        hitCount = 0;
        isAnimation = 0;
		foreach (SkillCountDown cd in skillCds)
		{
			cd.remainTime = 0f;
		}
	}

	public void SkillEnd()
	{
		// Walks from the end, which still works if a buff's Remove takes itself out of buffList;
		// Clear then drops whatever is left.
		for (int i = buffList.Count - 1; i >= 0; i--)
		{
			buffList[i].Remove();
		}
		buffList.Clear();
		StopAction();
	}

	public void AddHaloBuff(int id, EffectConfigInfo info)
	{
		if (!haloBuffs.ContainsKey(id))
		{
			HaloBuff buff = new HaloBuff();
			// Halo buffs have no caster and icon 0.
			buff.SetBuff(this, null, info, 0);
			haloBuffs.Add(id, buff);
		}
	}

	public void RemoveHaloBuff(int id)
	{
		if (haloBuffs.ContainsKey(id))
		{
			HaloBuff buff = haloBuffs[id];
			buff.Remove();
			haloBuffs.Remove(id);
		}
	}


	public bool ContainBuffObj(int id)
	{
		return buffObjList.ContainsKey(id);
	}

	/// <summary>
	/// Only records the icon; RemoveBuffIcon forgets it without destroying it, while removeBuffObj
	/// also destroys it through GameFactory.
	/// </summary>
	public void AddBuffIcon(int id, GameObject gameobj)
	{
		if (!buffObjList.ContainsKey(id))
		{
			buffObjList.Add(id, gameobj);
		}
	}

	public void RemoveBuffIcon(int id)
	{
		if (buffObjList.ContainsKey(id))
		{
			buffObjList.Remove(id);
		}
	}

	private void removeBuffObj(int id)
	{
		if (ContainBuffObj(id))
		{
			GameFactory.Instance.DestroyBattleItem(buffObjList[id]);
			buffObjList.Remove(id);
		}
	}

	//第一次展现的时候设置血條

	public void SetHpUnit(int hp, int mp)
	{
		// The first call creates a hidden hp bar parented to the unit at (-58, 135); later calls
		// reuse that bar and only push new values.
		this.hp = hp;
		this.mp = mp;
		if (hpUnit != null)
		{
			hpUnit.SetData(this, hp, mp);
		}
		else
		{
			GameObject itemObj = GameFactory.Instance.CreateBattleItem(GameUtility.BattleItem.HpBar);
			itemObj.SetActive(false);
			itemObj.transform.parent = transform;
			itemObj.transform.localPosition = new Vector3(-58f, 135f, 0f);
			hpUnit = itemObj.GetComponent<HpUnit>();
			hpUnit.SetData(this, hp, mp);
		}

        // A boss_type of 1 adds the boss effect and scales the unit to 1.2.
        if (heroFightInfo.boss_type == 1)
        {
            //特效
            bossEffectUnit = getReleaseEffect(GameUtility.BattleItem.Boss, 1);
            bossEffectUnit.Play();
            transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
        }

	}
	#endregion
	#region 碰撞信息
	/// <summary>
	/// Two living units of different groups that touch both stop walking. Each collider gets this
	/// event, so TriggerHandler can run twice per unit; the second call does nothing because
	/// MoveStop has already zeroed isAnimation.
	/// </summary>
	void OnTriggerEnter2D(Collider2D other)
	{
		if (other != null && other.gameObject != null)
		{
			Hero unit = other.gameObject.GetComponent<Hero>();
			if (unit != null && unit.group != group && !isDy && !unit.IsDy)
			{
				TriggerHandler();
				unit.TriggerHandler();
			}
		}
	}
	#endregion
	#region 走位代码
	/// <summary>
	/// 移动
	/// </summary>
	/// <param name="movePos">Localposition.</param>
	/// <param name="m">移动动画结束后回调.</param>
	/// <param name="hKey">值的键入,移动位置有多个单位进入时而设置</param>
	/// <param name="newSpeed">New speed.</param>
	public void MoveTo(Vector3 movePos, HeroHandler m, ushort hKey, int newSpeed = 0)
	{
		// Dead units ignore move orders.
		if (isDy)
		{
			return;
		}
        // Walking cancels the attacking flag, so a move order in mid-skill lets AttackAnimation
        // run again.
        attacking = false;
		//开场技能特殊处理
		if (startSkill > 0 && attackCount == 0)
		{
			//开场行进动画
			float start;
			float end;
			// Entrance: the unit snaps to x -590 (left) or 590 (right) at the target's y and z,
			// then UseOpenFristSkill tweens it to -430 or 430 over 0.6 seconds.
			if (group == (int)BattleGroup.Left)
			{
                start = -590f;
				end = -430f;
			}
			else
			{
                start = 590f;
				end = 430f;
			}
            DefaultPosition = new Vector3(start, movePos.y, movePos.z);
			endMovePos = new Vector3(end, movePos.y, movePos.z);
			// Lane is recomputed at once because the snap bypasses MoveAnimation and its lane
			// updates.
			updateRow();
			if (group == (int)BattleGroup.Right)
			{
				Dir = -1;
			}
            UseOpenFristSkill();
			return;
		}


		// A positive newSpeed overrides moveSpeed for this walk only.
		int speed;
		if (newSpeed > 0)
		{
            speed = newSpeed;
		}
		else
		{
			speed = moveSpeed;
		}

		// Walks always start from the current position, so a call in mid-walk restarts from
		// wherever the unit is.
		startMovePos = gameObject.transform.localPosition;
		endMovePos = movePos;
		finishMove = m;
		handlerKey = hKey;
		
		moveAnimationTimer = 0f;
		isAnimation |= isMoveAnimation;

		// Duration is distance over speed: 300 units at speed 100 takes 3 seconds.
		moveAnimationTime = Vector3.Distance(startMovePos, endMovePos) / (float)speed;

		Dir = GameUtil.GetDir(startMovePos, endMovePos, group);
		
		// The run loop is started only if it is not already playing, so repeated move orders do
		// not restart it.
		if (unitSpriteAnimation.CurrentState == null || unitSpriteAnimation.CurrentState.name != "run")
		{
	    	unitSpriteAnimation.Play("run");
		}
	}

    /// <summary>
    /// Applies a changed moveSpeed by restarting the walk from the current spot to the same end,
    /// with the same callback and key.
    /// </summary>
    public void ChangeMoveSpeed()
    {
        if (isAnimation == isMoveAnimation)
        {
            MoveTo(endMovePos, finishMove, handlerKey);
        }
    }

	/// <summary>
	/// Stops only a pure walk; a unit that also wants to attack keeps going.
	/// </summary>
	public void TriggerHandler()
	{
		if (isAnimation == isMoveAnimation)
		{
			MoveStop(true);
		}
	}

	private void MoveAnimation(float deltaTime)
	{
		// A nonzero masked value means the move bit is set.
		if ((isAnimation & isMoveAnimation) >= 1)
		{
			moveAnimationTimer += deltaTime;
			if (moveAnimationTimer < moveAnimationTime)
			{
				float rate = moveAnimationTimer / moveAnimationTime;
				// Linear interpolation: 1.5 seconds into a 3 second walk puts the unit halfway.
				Vector3 pos = Vector3.Lerp(startMovePos, endMovePos, rate);
				DefaultPosition = pos;
			}
			else
			{
				// On arrival the unit snaps exactly to the end point so rounding never leaves it
				// short.
				DefaultPosition = endMovePos;
				moveAnimationTimer = 0f;
				// XOR clears the move bit, which is known to be set here; the callback runs
				// afterwards so it can start a new move.
				isAnimation ^= isMoveAnimation;
				if (finishMove != null)
				{
					finishMove(this, handlerKey);
				}
			}
		}
	}
	#endregion
	#region 攻击、技能
	/// <summary>
	/// Asks for an attack by setting the attack bit, except while a unit that has neither attacked
	/// nor been hit is still beyond its side's start line, e.g. a left unit at x -500.
	/// </summary>
	public void AttackExec()
	{
        if (group == (int)BattleGroup.Left && defaultPosition.x < -430f && attackCount == 0 && hitCount == 0)
        {
            return;
        }

        if (group == (int)BattleGroup.Right && defaultPosition.x > 430f && attackCount == 0 && hitCount == 0)
        {
            return;
        }

		isAnimation |= isAttackAnimation;
	}

	/// <summary>
	/// The timer advances only between skills; when the attack bit is set and the timer passes the
	/// interval, a skill is chosen every frame until one starts or no target is found.
	/// </summary>
	private void AttackAnimation(float deltaTime)
	{
		if (attacking)
		{
			return;
		}
		attackAnimationTimer += deltaTime;

		if ((isAnimation & isAttackAnimation) >= 1 && attackAnimationTimer > attackAnimationTime)
		{
			getUseSkill();
		}
	}

	private void getUseSkill()
	{
		bool isUse = isUseSkill();
		
		// Stunned, frozen, petrified or already casting the big skill: nothing happens and the
		// timer keeps its value, so the check repeats next frame.
		if (!isUse || IsBigAttacing())
		{
			return;
		}
		
		int useSkillId = defaultSkill;
		SkillCountDown useCount = null;
        
        // The first attack uses skill_first, a 1-based index into skillCds, if it is in range;
        // otherwise it falls back to the normal attack.
        if (attackCount == 0)
        {
			if (heroFightInfo.skill_first != 0)
			{
				int index = heroFightInfo.skill_first-1;
                if (index < skillCds.Count)
                {
					SkillCountDown cd = skillCds[index];
                    useCount = cd;
                    useSkillId = cd.id;
                }
			}

            // The tutorial start event is sent once per battle root, by whichever unit attacks
            // first.
            if (unitRoot.firstAtt == 0)
            {
                mySingleton<MyTutorialManager>.Instance.SendEvent(TutorialEventType.StageStart, unitRoot.CurrentStage);
                unitRoot.firstAtt++;
            }
        }
        else
        {
            // Later attacks take the first ready cooldown in list order, skipping trigger skills
            // and, under silence, hurt_type 2 skills; if none qualify the normal attack is used.
            foreach (SkillCountDown cd in skillCds)
            {
                if (cd.remainTime <= 0)
                {
                    SkillLvConfigInfo slci = mySingleton<MySkillManager>.Instance.GetSkillConfig(cd.id);

                    if (slci.config.type== (int)SkillType.Trigger)
                    {
                        continue;
                    }



                    if (isSilence() && slci.config.hurt_type== 2)
                    {
                        //是技能
                        continue;
                    }

                    useSkillId = cd.id;
                    useCount = cd;
                    break;
                }
            }
        }

        SkillLvConfigInfo sInfo = mySingleton<MySkillManager>.Instance.GetSkillConfig(useSkillId);

		attackTargets.Clear();
		// Charm flips the group passed in, so a charmed unit targets its own side.
		attackTargets = mySingleton<MySkillManager>.Instance.FindSkillTarget(this, useSkillId, getCurrentGroup());
		string animName=string.Empty;
		if (attackTargets != null && attackTargets.Count > 0)
		{
			currentSkill = useSkillId;
			Hero target = (Hero)attackTargets[0];
			float distance = getDistance(gameObject.transform.localPosition, target.gameObject.transform.localPosition, group);
            // The nearest target's x gap decides: in range, or an AOE or Shockwave skill, casts
            // now; otherwise the unit walks closer.
            if (distance <= sInfo.config.att_area_region || sInfo.config.type == (int)SkillType.AOE || sInfo.config.type == (int)SkillType.Shockwave)
			{
				// MoveStop zeroes isAnimation here, which AttackEnd relies on: its XOR turns the
				// attack bit back on to queue the next attack.
				MoveStop(true);
				attackCount = attackCount + 1;
				attacking = true;

				string soundName;
				if (useCount != null)
				{
					animName = "skill" + useCount.index;
					releaseEffect = getReleaseEffect(GameUtility.BattleItem.SkillRelease,1);
					releaseEffect.Play ();
					// Cooldown skills use the sound at index - 1; the normal attack always uses
					// sounds[4], so the sounds array needs at least five entries.
					soundName = heroFightInfo.sounds[useCount.index-1];

				}
				else
				{
					animName = "skill1";
					soundName = heroFightInfo.sounds [4];
				}
		

				currentSound = soundName;

				playSkillEffect(animName);

				// The unit turns toward its target just before the animation starts.
				Dir = GameUtil.GetDir(defaultPosition, target.defaultPosition, group);
				addSkillBuff(sInfo);
				//发动技能动画
				unitSpriteAnimation.Play(animName, AttackEnd);

				if (useCount != null)
				{
                    // The cooldown restarts at cast time, not when the animation ends.
                    useCount.ResetCd();
				}
			}
			else
			{
                // Walks only the shortfall: a gap of 250 with range 150 moves 100 toward the
                // enemy, and MoveToTarget flips the sign for the right side.
                float moveDis = distance - sInfo.config.att_area_region;
				overlapMove(moveDis, false);
			}
		}
		else
		{
			// No target: the attack bit is cleared, which is valid because AttackAnimation only
			// gets here with the bit set, and the timer restarts.
			attackAnimationTimer = 0f;
			isAnimation ^= isAttackAnimation;
			// If a move bit is still set, idle is requested only when the current animation is not
			// hit, run or idle.
			if (isAnimation != 0)
			{
				isPlayIdle();
			}
		}
	}	

	/// <summary>
	/// Casts the big skill unless the unit is disabled or silenced for a hurt_type 2 skill, and
	/// spends the whole gauge, since AddMp clamps at 0.
	/// </summary>
	public void UseLargeSkill()
	{
		bool isUse = isUseSkill();


		if (isUse){
			currentSkill = largeSkill;
            SkillLvConfigInfo sInfo = mySingleton<MySkillManager>.Instance.GetSkillConfig(currentSkill);
            if (isSilence() && sInfo.config.hurt_type == 2)
            {
                //是技能
                return;
            }

            isBigAttack = false;
            isUseBig = false;
            AddMp(-1000);
			// A walk or attack request is cancelled before casting.
			if (isAnimation > 0)
			{
				MoveStop(true);
			}
			attacking = true;
            // In Normal and First battles only left-side casts freeze the battle; in other battle
            // types any side does. ReceiveMessage ends the freeze on the first "bigattack" hit.
            if (mySingleton<MyBattleManager>.Instance.battleType == BattleType.Normal || mySingleton<MyBattleManager>.Instance.battleType == BattleType.First)
            {
                if (group == (int)BattleGroup.Left)
                {
                    //只有在战斗模式的时候有大招资格
                    unitRoot.SetLagerSkillPause(this);                
                }
            }
            else
            {
                unitRoot.SetLagerSkillPause(this);    
            }
            //将自己提升到位置最高
            DefaultPosition = new Vector3(defaultPosition.x, defaultPosition.y, -66f);
            
            currentSound = heroFightInfo.sounds[0];
			// Targets for the big skill are found once here; ReceiveMessage refreshes them per hit
			// only when target_again_find is 1.
			attackTargets = mySingleton<MySkillManager>.Instance.FindSkillTarget(this, currentSkill, getCurrentGroup());
			string animName = "bigattack";
			releaseEffect = getReleaseEffect(GameUtility.BattleItem.BigRelease,2);
			releaseEffect.Play ();
			playSkillEffect(animName);
			addSkillBuff(sInfo);
            EffectUnit baodian = getEffectByName("fumo");
            if (baodian != null)
            {
                baodian.gameObject.SetActive(true);
            }
            //发动技能动画
            unitSpriteAnimation.Play(animName, AttackEnd, 2f);

		}
	}

	/// <summary>
	/// Entrance cast: it uses the "skill2" animation and targets using the raw group, so charm is
	/// not applied here, then tweens DefaultPosition linearly to endMovePos.
	/// </summary>
	public void UseOpenFristSkill()
    {
        attacking = true;
        currentSkill = startSkill;
        //load 开场技能
        SkillLvConfigInfo sInfo = mySingleton<MySkillManager>.Instance.GetSkillConfig(currentSkill);

        //连续技能数量
        conSkill = sInfo.config.cont_skill;

        attackTargets = mySingleton<MySkillManager>.Instance.FindSkillTarget(this, currentSkill, group);
        //总的攻击次数
        attackCount = attackCount + 1;
        playSkillEffect("skill2");
        //发动技能动画
        unitSpriteAnimation.Play("skill2", AttackEnd, 2.8f);
        addSkillBuff(sInfo);

        HOTween.To(this, .6f, new TweenParms().Prop("DefaultPosition", endMovePos).UpdateType(UpdateType.Update).Ease(EaseType.Linear));

        // findCdById returns null when the opening skill did not make it into skillCds, so no
        // cooldown starts then.
        SkillCountDown cd = findCdById(currentSkill);
        if (cd != null)
        {
            cd.ResetCd();
        }
    }


	/// <summary>
	/// Drops the previous effect pair from playEffects without stopping them, then restarts the
	/// pair named sname and sname + "s"; e.g. "skill2" plays children "skill2" and "skill2s".
	/// </summary>
	private void playSkillEffect(string sname)
	{
		EffectUnit effect = getEffectByName(currentEffect);
        //去除正常现实的特效
        if (effect != null && playEffects.Contains(effect))
        {
            playEffects.Remove(effect);
        }
        //刚放的特效
		EffectUnit effectS = getEffectByName(currentEffect + "s");
		if(effectS!=null && playEffects.Contains(effectS)){
			playEffects.Remove (effectS);
		}
        currentEffect = sname;
		EffectUnit newEffect = getEffectByName(sname);
		if (newEffect != null)
        {
			// Stop before Play rewinds an effect that is still running from an earlier cast.
			newEffect.Stop();
            newEffect.Play();
            playEffects.Add(newEffect);
		}

		EffectUnit newEffectS = getEffectByName(sname + "s");
		if (newEffectS != null)
		{
			newEffectS.Stop();
			newEffectS.Play();
			playEffects.Add(newEffectS);
		}
	}

	/// <summary>
	/// Applies a skill's add_state to the caster itself, with this unit as both target and source;
	/// eff_id 0 or less means no buff.
	/// </summary>
	private void addSkillBuff(SkillLvConfigInfo skill)
	{
		EffectConfigInfo effect = skill.add_state;
		if (effect.eff_id > 0)
		{
			IBuff buff = mySingleton<MySkillManager>.Instance.CraeateBuff(effect.eff_id);
			if (buff != null)
			{
				buff.SetBuff(this, this, effect, skill.config.icon);
				buffList.Add(buff);
			}
		}
	}

	/// <summary>
	/// Charm swaps the group id between Left and Right; all other states keep the unit's own group.
	/// </summary>
	private int getCurrentGroup()
	{
		ushort g = group;
		if (buffState.Contains((int)State.Charm))
		{
            if (group == (int)BattleGroup.Left)
            {
                g = (ushort)BattleGroup.Right;
            }
            else
            {
                g = (ushort)BattleGroup.Left;
            }
		}

		return g;
	}

	public bool IsBigAttacing()
	{
        // Big-skill casting is judged by the animation state name alone.
        if ( unitSpriteAnimation.CurrentState != null && unitSpriteAnimation.CurrentState.name == "bigattack")
		{
			return true;
		}
		return false;
	}


	public bool IsCharm()
	{
		return buffState.Contains((int)State.Charm);
	}

	public bool IsDisappear()
	{
		return buffState.Contains((int)State.Dis);
	}

	/// <summary>
	/// Any one of the four control states blocks every skill; an empty list skips the lookups.
	/// </summary>
	private bool isUseSkill()
	{
		if (buffState.Count > 0)
		{
			if (buffState.Contains((int)State.Dizzy))
			{
				//眩晕
				return false;
			}
			if (buffState.Contains((int)State.Yun))
			{
				//晕眩
				return false;
			}
			if (buffState.Contains((int)State.Frost))
			{
				//冰冻
				return false;
			}

		    if (buffState.Contains((int)State.Stone))
		    {
                //石化
                return false;
		    }
		}

		return true;
	}

	private bool isSilence()
	{
		if (buffState.Count > 0)
		{
			if (buffState.Contains((int)State.Silence))
			{
				//沉默
				return true;
			}
		}
		return false;
	}

	private bool isBoZhang()
	{
		if (buffState.Count > 0)
		{
			if (buffState.Contains((int)State.BoZhang))
			{
				//脆弱
				return true;
			}

		}
		return false;
	}

	/// <summary>
	/// Only crowded lanes (more than two units on this hero's row) are checked, and positions 1 and
	/// 2 never move; heroFightInfo.row is 1-based into the count arrays.
	/// </summary>
	private bool isOverlap()
	{
		int counts;
		if (group == (int)BattleGroup.Left)
		{
			counts = unitRoot.leftCounts[heroFightInfo.row - 1];
		}
		else
		{
			counts = unitRoot.RightCounts[heroFightInfo.row - 1];
		}
		if (counts > 2)
		{
			if (index != 1 && index != 2)
			{
				float moveDistance;
				// The move distance unitRoot returns is discarded, because overlapMove moves by 0
				// and only changes y.
				return unitRoot.IsOverlap(this, out moveDistance);
			}
		}
		return false;
	}


	private void overlapMove(float moveDis, bool isOverLap)
	{
        // Clearing isAnimation cancels both walk and attack requests before the reposition.
        isAnimation = 0;
		MoveToTarget(moveDis, isOverLap);
	}

	private SkillCountDown findCdById(int id)
	{
		SkillCountDown findCd = null;
		foreach (SkillCountDown cd in skillCds)
		{
			if (cd.id == id)
			{
				findCd = cd;
				break;
			}
		}
		return findCd;
	}

	/// <summary>
	/// Removes blood point buffs but leaves them in damageBuffList.
	/// </summary>
	private void removeDamageBuffList()
	{
		for (int i = 0; i < damageBuffList.Count; i++)
		{
			if (damageBuffList[i].Bstate == (int)State.BloodPoint)
			{
				damageBuffList[i].Remove();
			}
		}
	}

	/// <summary>
	/// Tags are matched by substring, so one event tag can carry both "hit" and "sound".
	/// </summary>
	public void ReceiveMessage(UserTriggerEvent trigger)
	{
		if (unitRoot != null)
		{
			string msg = trigger.tag;
            if (msg.IndexOf("hit") > -1)
            {
                if (trigger.animationName == "bigattack")
                {

                    // Only the first hit of a big attack lifts the battle freeze; isBigAttack
                    // stays true until AttackEnd.
                    if (!isBigAttack)
                    {
                        unitRoot.SetLagerSkillResume(this);
                    }

                    isBigAttack = true;
                }

				//技能攻击
				SkillLvConfigInfo slci = mySingleton<MySkillManager>.Instance.GetSkillConfig(currentSkill);
				// With target_again_find 1 targets are re-found on every hit, with the same charm
				// flip as getCurrentGroup; otherwise hits reuse the list from cast time.
				if (slci.config.target_again_find == 1)
					{
					ushort g = group;
					if (buffState.Contains((int)State.Charm))
					{
						if (group == (int)BattleGroup.Left)
					{
							g = (ushort)BattleGroup.Right;
					}
					else
					{
							g = (ushort)BattleGroup.Left;
						}
					}

					attackTargets = mySingleton<MySkillManager>.Instance.FindSkillTarget(this, currentSkill, g);
				}
				

				if (attackTargets.Count > 0)
				{
					unitRoot.AttackTargets(this, attackTargets, currentSkill);
				}
			}

			if (msg.IndexOf("sound") > -1)
			{
				// "0" and null both mean the skill has no sound.
				if (currentSound != "0" && currentSound!=null){
					MySoundManager.Instance.AssetBundleDownload(currentSound, null, SoundType.Fight,true);
				}
			}
		}

	}

	/// <summary>
	/// Walks moveDis along x toward the enemy. In a crowded lane the unit also takes its fixed y
	/// slot; otherwise it keeps its y.
	/// </summary>
	private void MoveToTarget(float moveDis, bool isOverLap = false)
	{
		float y = 0f;
		int count;
		if (group == (int)BattleGroup.Left)
		{
			count = unitRoot.leftCounts[heroFightInfo.row - 1];
		}
		else
		{
			count = unitRoot.RightCounts[heroFightInfo.row - 1];
			// Right-side units face negative x, so the distance is negated to keep positive
			// meaning forward for both sides.
			moveDis = -moveDis;
		}
		if (count > 2)
		{
			if (index == 1)
			{
				y = unitRoot.MaxY;
			}
			else if (index == 2)
			{
				y = unitRoot.MinY;
			}
			else
			{
                // Middle slots spread between the extremes: MaxY 100, AveY 90, count 4, index 3
                // gives 100 + 90/3 * 1 = 130.
                y = unitRoot.MaxY + (unitRoot.AveY) / (count - 1) * (index - 2);
			}
		}
		else
		{
			y = DefaultPosition.y;
		}

        Vector3 moveTo = new Vector3(DefaultPosition.x + moveDis, y, DefaultPosition.z);

	    if (isOverLap)
	    {
	        // An overlap move that starts off screen teleports to the new slot and retargets
	        // instead of walking in from outside.
	        if (DefaultPosition.x < -MyBattleManager.ScreenHalfWidth || DefaultPosition.x > MyBattleManager.ScreenHalfWidth)
	        {
                MoveStop();
                DefaultPosition = moveTo;
                GetNewTarget();
                return;
	        }
	    }
		// Uses the MoveStop(Hero, ushort) overload as the arrival callback with key 1, so arrival
		// just returns to the default animation.
		MoveTo(moveTo, MoveStop, 1);
	}

	/// <summary>
	/// Signed x gap toward the enemy side: a left unit at -100 and a target at 200 gives 300; a
	/// negative value means the target is behind.
	/// </summary>
	private float getDistance(Vector3 t1, Vector3 t2, int group)
	{
		float distance;
		if (group == (int)BattleGroup.Left)
		{
			distance = t2.x - t1.x;
		}
		else
		{
			distance = t1.x - t2.x;
		}
		return distance;
	}

	private void isPlayIdle()
	{
		// Leaves hit, run and idle alone so a hit reaction or a walk is not cut short.
		if (unitSpriteAnimation.CurrentState != null && unitSpriteAnimation.CurrentState.name != "hit" && unitSpriteAnimation.CurrentState.name != "run" && unitSpriteAnimation.CurrentState.name != "idle")
		{
			unitSpriteAnimation.Play(null);
		}
	}

	/// <summary>
	/// Steps toward the nearest normal-attack target if it is out of range; in range it does
	/// nothing and the attack bit drives the next cast. Charm is not applied here.
	/// </summary>
	public void GetNewTarget()
	{
		attackTargets = mySingleton<MySkillManager>.Instance.FindSkillTarget(this, defaultSkill, group);
		SkillLvConfigInfo sInfo = mySingleton<MySkillManager>.Instance.GetSkillConfig(defaultSkill);
		if (attackTargets != null && attackTargets.Count > 0)
		{
            Hero target = (Hero)attackTargets[0];
            float distance = getDistance(gameObject.transform.localPosition, target.gameObject.transform.localPosition, group);
            if (distance > sInfo.config.att_area_region)
		    {
                float moveDis = distance - sInfo.config.att_area_region;
                //攻击有效距离
                MoveToTarget(moveDis);
		    }
		}
	}
	#endregion

	/// <summary>
	/// 获取技能发射点
	/// </summary>
	/// <returns>The first position.</returns>
	/// <param name="up">Up.</param>
	public Vector3 GetFirPos(float up = 50f)
	{
		// The fallback returns DefaultPosition, which is in the parent's local space, while the
		// bone branch returns a world position.
		Transform firing = unitSpriteAnimation.boneAnim.GetBoneTransform("firing");
        if (firing != null)
        {
            return firing.position;
        }
        else
        {
            Vector3 pos = DefaultPosition;
            pos.y = pos.y + up;
            return pos;
		}
	}

	public void ReceiveAttack(int dmg, Hero attacker,GameUtility.DamageType dmgType, SkillLvConfigInfo skill, ArrayList effectList)
	{
		if (isDy)
		{
			return;
		}
		// Every incoming attack counts, including dodged, healing and blocked ones, which ends the
		// start-line hold in AttackExec.
		hitCount++;
        // Dodge applies only to hurt_type 1 skills and turns the hit into a miss with a 1.5 second
        // blur.
        if (buffState.Contains((int)State.Dodge) && skill.config.hurt_type == 1)
        {
            //闪避状态
            dmgType = GameUtility.DamageType.Dodge;
			SetBlur(1.5f);
        }
		//无敌模式
        if (buffState.Contains((int)State.God))
        {
            ShowWord(mySingleton<MyLanguageManager>.Instance.GetSysText("God"), 4);
            return;
        }

		if (dmgType == GameUtility.DamageType.Heal)
		{
			//治愈
			hp = hp + dmg;
            // Healing from an attack is capped at hpMax.
            if (hp > heroFightInfo.hpMax)
            {
                hp = heroFightInfo.hpMax;
            }
			SetHp();
            ShowRecovery(dmg, GameText.RecoveryHp, "+");
        }
        else if (dmgType == GameUtility.DamageType.Dodge)
        {
            //闪避
            ShowWord("Miss");
		}
        else if (dmgType == GameUtility.DamageType.SubMp)
        {
            AddMp(-dmg);
            ShowRecovery(dmg, GameText.RecoveryMp, "-");
        }
		else
		{
		    // The hit reaction plays when damage as a percentage of max hp reaches skill_break:
		    // 300 damage on 2000 max hp is 15 percent.
		    float bloodScale = (float) dmg/(float) heroFightInfo.hpMax;

		    int scale = (int)(bloodScale*100f);
		    if (dmg > 0 && scale >= skill.config.skill_break && !IsBigAttacing() )
		    {
		        ReceiveAnimation();
		    }


		    // Rage gained from being hit: 15 percent earns 80, 2.5 percent earns 30, under 1
		    // percent earns nothing.
		    if (bloodScale >= 0.1f) {
		        AddMp (80);
			} else if (bloodScale < 0.1f && bloodScale >= 0.01f)
		    {
		        AddMp(30);
		    }


            //**************爆点效果
            if (dmg > 0 && hitObj == null && skill.config.baodian ==1)
            {
                hitObj = GameFactory.Instance.CreateBattleItem(GameUtility.BattleItem.HitItem);
                hitObj.transform.parent = transform;
                hitObj.transform.localScale = new Vector3(1f, 1f, 1f);
                hitObj.transform.localPosition = new Vector3(0f, 46f, -3f * Dir);
                HOTween.To(hitObj.transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(0.4f, 0.4f, 1f)).Ease(EaseType.Linear).UpdateType(UpdateType.Update).OnComplete(hitShowComplete));

            }
            // This check also requires hitObj to be null, so a running hit marker suppresses this
            // effect too.
            if (dmg > 0 && hitObj == null && skill.config.baodian ==2)
            {
                GameObject go = GameFactory.Instance.CreateBattleItem(GameUtility.BattleItem.Baodian1);
                go.transform.parent = transform;
                go.transform.localPosition = new Vector3(0f, 0f, 0f);
                baodian = go.GetComponent<EffectUnit>();
                baodian.Play();
            }
            //*****************  爆点效果

            if (skill.config.is_big == 2)
            {
                // is_big 2 skills refund 50 rage to the attacker.
                attacker.AddMp(50);
            }
			ReceiveDamage(dmg, attacker);
			// Counter state reflects the full incoming damage, before shield and other reductions,
			// back to the attacker, which can kill it.
			if (buffState.Contains((int)State.Fanji))
			{
				attacker.ReceiveDamage(dmg, this);
			}
		}

        // Effects attach only if the unit survived this hit.
        if (!isDy)
        {
		  	foreach (EffectConfigInfo effect in effectList)
		   	{
			  	IBuff buff = mySingleton<MySkillManager>.Instance.CraeateBuff(effect.eff_id);
			  	if (buff != null)
			  	{
					buff.SetBuff(this, attacker, effect, skill.config.icon);
					buffList.Add(buff);
			  	}
		   	}
        }

	}

	public void SetHp()
	{
		if (uiHero != null)
		{
			uiHero.SetHp(hp);
		}

		if (hpUnit != null)
		{
			hpUnit.SetHp(hp);
		}
	}

	/// <summary>
	/// Applies damage through the dummy hp shield, the fragile and heal-reversal states, the damage
	/// text and death handling.
	/// </summary>
	public void ReceiveDamage(int dmg, Hero attacker)
	{
		int originalDmg = dmg;
		//虚拟血量抵消伤害
		if (dmg - dummyHp < 0)
		{
			ShowWord(mySingleton<MyLanguageManager>.Instance.GetSysText("God"), 4);
			dmg = 0;
		}
		else
		{
			dmg -= dummyHp;
		}

		if (dummyHp > 0)
		{
			dummyHp = Mathf.Max(dummyHp - originalDmg, 0);
		}

		// Runs on every hit once no shield remains, including units that never had one.
		if (dummyHp <= 0)
		{
			removeDamageBuffList();
		}
		
		// Fragile keeps the unit at 1 hp instead of dying.
		if (isBoZhang())
		{
			//脆弱 剩下1滴血
			if (hp - dmg <= 0)
			{
				hp = 1;
			}
			else
			{
				hp = hp - dmg;
			}
		}
		else if (buffState.Contains((int)State.Heal))
		{
			// Heal-reversal turns all damage into uncapped healing and zeroes dmg so no damage
			// text or kill follows.
			hp += dmg;
			ShowRecovery(dmg, GameText.RecoveryHp, "+");
			dmg = 0;
		}
		else
		{
			hp = hp - dmg;
		}

		if (dmg > 0)
		{
			CurrentDamage = dmg;
			attacker.totalDamage += dmg;

			GameObject tempObj = GameFactory.Instance.CreateGameText(GameText.Damage);
			DamageTextUnit text = tempObj.GetComponent<DamageTextUnit>();
            SetText(tempObj, new Vector3(0f, 130f, 0f), 0, 0);
            text.show(dmg, GameUtility.DamageType.Damage, group);
		}

		SetHp();

		// On death the victim's rage empties and the killer gains 300; kill text uses style 3 for
		// left-side killers and 4 otherwise.
		if (hp <= 0 && !isDy)
		{
            //脆弱不会因为致命一击而死
			AddMp(-1000);
			attacker.AddMp(300);
            if (attacker.group == (int)BattleGroup.Left)
            {
                attacker.ShowWord(mySingleton<MyLanguageManager>.Instance.GetSysText("Kill"), 3);
            }
	        else
	        {
	            attacker.ShowWord(mySingleton<MyLanguageManager>.Instance.GetSysText("Kill"), 4);
	        }

				// Dead state is set before RemoveUnits and buff removal so Update and
				// ReceiveAttack ignore the unit from here on.
				isDy = true;
			    attacking = false;
			    attackAnimationTimer = 0f;
			    isAnimation = 0;

                unitRoot.RemoveUnits(this);

                for (int i = buffList.Count - 1; i >= 0; i--)
				{
				    buffList[i].Remove();
				}
			    buffList.Clear();

			// Unpausing the dying unit lets the death animation, and the fade started in DyingEnd,
			// play.
			Pause = false;

			// A unit that dies during a big skill must not leave the battle frozen.
			unitRoot.SetLagerSkillResume(this);
			
            unitSpriteAnimation.Play("death", DyingEnd);
			
		}
	}

	/// <summary>
	/// StopAction cancels any walk or cast before the hit clip; hitEnd then returns the sprite to
	/// its default animation.
	/// </summary>
	public void ReceiveAnimation()
	{
		StopAction();
		isAnimation = 0;
        unitSpriteAnimation.Play("hit",hitEnd);
	}

	private void hitEnd(float time){
		unitSpriteAnimation.Play(null);
	}

    private void hitShowComplete()
    {
        GameFactory.Instance.DestroyBattleItem(hitObj);
        hitObj = null;
    }

	#region 创建文字
	private void ShowRecovery(int count, GameText showType, string addorsSub = "+")
	{
		// Always spawns the RecoveryHp text prefab; showType tells the text unit whether it reads
		// as hp or mp.
		GameObject tempObj = GameFactory.Instance.CreateGameText(GameText.RecoveryHp);
		RecoveryTextUnit text = tempObj.GetComponent<RecoveryTextUnit>();
        SetText(tempObj, new Vector3(0f, 90f, 0f), 0, 0);
		text.show(count, showType, addorsSub);
	}

	public void ShowWord(string str, int index = 4)
	{
		GameObject tempObj = GameFactory.Instance.CreateGameText(GameText.Word);
		WordTextUnit text = tempObj.GetComponent<WordTextUnit>();
        SetText(tempObj, new Vector3(0f, 160f, 0f) , 0, 0);

		text.show(str, index);
	}
	#endregion
	#region 恢复
	//回复血量
	public void RecoveryHp(int add)
	{
		hp += add;
		SetHp();
		ShowRecovery(add, GameText.RecoveryHp, "+");
	}
	//回合结束恢复蓝和血
	public void Recovery()
	{
		hp = hp + heroFightInfo.heroData.hp_recover;
		AddMp(heroFightInfo.heroData.energy_recover);
		SetHp();
		ShowRecovery(heroFightInfo.heroData.hp_recover, GameText.RecoveryHp, "+");
		ShowRecovery(heroFightInfo.heroData.energy_recover, GameText.RecoveryMp, "+");
	}
	#endregion
	#region 移动
	/// <summary>
	/// Shoves the unit over 0.2 seconds, clamped to x ±480, and plays the hit reaction; with Dir -1
	/// at x 450 a push of 60 ends at 480, not 510.
	/// </summary>
	public void SetRepel(float distance)
	{
		if (Dir == 1)
		{
			distance = -distance;
		}
		float moveX = defaultPosition.x + distance;
        moveX = moveX > 480f ? 480f : moveX;
        moveX = moveX < -480f ? -480f : moveX;
		ReceiveAnimation();
		HOTween.To(this, 0.2f, new TweenParms().Prop("DefaultPosition", new Vector3(moveX, defaultPosition.y, defaultPosition.z)).UpdateType(UpdateType.Update).Ease(EaseType.Linear));
	}

	/// <summary>
	/// time is in milliseconds and each half of the rise and fall takes the whole of it, so 400
	/// gives 0.4 seconds up and 0.4 down.
	/// </summary>
	public void SetAttFly(float time, float high = 100)
	{
		time = time * 0.001f;
		ReceiveAnimation();

		// The old sequence is killed first so two sequences never tween localPosition at once.
		if (mySequence != null)
		{
			mySequence.Kill();
		}
		mySequence = new Sequence();
		mySequence.Append(HOTween.To(unitSprite.transform, time, new TweenParms().Prop("localPosition", new Vector3(0f, high, 0f)).Ease(EaseType.EaseOutQuad).UpdateType(UpdateType.Update)));
		mySequence.Append(HOTween.To(unitSprite.transform, time, new TweenParms().Prop("localPosition", new Vector3(0f, 0f, 0f)).Ease(EaseType.EaseInQuad).UpdateType(UpdateType.Update)));
		mySequence.Play();
	}
	#endregion

	#region 状态
	//沉默
	public void SetSilence()
	{

		SkillLvConfigInfo slci = mySingleton<MySkillManager>.Instance.GetSkillConfig(currentSkill);
		// Silence cancels the current action only if it is a hurt_type 2 skill; ordinary attacks
		// go on.
		if (slci.config.hurt_type == 2)
		{
			//技能
			StopAction ();
		}

		// The icon is created once; later silences find the key and skip it.
		if (ContainBuffObj(300004))
			return;
		
		GameObject itemObj = GameFactory.Instance.CreateBattleItem(GameUtility.BattleItem.ChenMo);
		AddBuffIcon(300004, itemObj);
		itemObj.transform.parent = transform;
		itemObj.transform.localScale = new Vector3(1f, 1f, 1f);
		itemObj.transform.localPosition = new Vector3(0f, 150f, 0f);
	}

	public void ReSetSilence(){
		removeBuffObj(300004);
	}

	//眩晕
	public void SetYun()
	{

		// Stun always cancels the current walk or cast, even if the icon already exists.
		StopAction();

		if (ContainBuffObj(300001))
			return;
		
		GameObject itemObj = GameFactory.Instance.CreateBattleItem(GameUtility.BattleItem.Yun);
		AddBuffIcon(300001, itemObj);

		itemObj.transform.parent = transform;
		
		itemObj.transform.localScale = new Vector3(1f, 1f, 1f);
		
		itemObj.transform.localPosition = new Vector3(0f, 140f, 0f);
	}

	public void ReSetYun(){
		removeBuffObj(300001);
	}

	//魅惑
	public void SetCharm()
	{
		// Charm stops the unit; getCurrentGroup then makes its next skills target its own side.
		StopAction();

		if (ContainBuffObj(300005)) return;
		
		GameObject itemObj = GameFactory.Instance.CreateBattleItem(GameUtility.BattleItem.Meihuo);
		AddBuffIcon(300005, itemObj);
		
		itemObj.transform.parent = transform;
		itemObj.transform.localPosition = new Vector3(0f, 150f, 0f);
	}

	public void ResetCharm()
	{
		removeBuffObj(300005);
	}

	private int dummyHp = 0;
	private int dummyHpCount = 0;

	//虚拟血量
	public void SetDummyHp(int dhp)
	{
		removeDamageBuffList();
		dummyHp = dhp;
		dummyHpCount++;
	}

	public void ReSetDummyHp()
	{
		dummyHpCount--;
		if (dummyHpCount <= 0)
		{
			dummyHp = 0;
		}
	}

	//减速
	public void SetSubSpeed(float speed)
	{
		// Slows the bone animation and swaps in the frozen shader. sharedMaterial is the asset
		// material, so the look shows on every renderer that shares it.
		unitSpriteAnimation.currentSpeed = speed;
		unitSpriteAnimation.PlaySpeed(speed);
		Shader shader = Resources.Load<Shader>("cn/shader/FrozenShader");
        unitSprite.renderer.sharedMaterial.shader = shader;
	}
    //中毒
    public void SetPoison()
    {
        Shader shader = Resources.Load<Shader>("cn/shader/PoisonShader");
        unitSprite.renderer.sharedMaterial.shader = shader;
    }

    //灼烧
    public void SetFiring()
    {


        // Fire and bleed share the colour-matrix shader and differ only in the _Offset tint.
        Shader shader = Resources.Load<Shader>("cn/shader/ColorMatrix");
        unitSprite.renderer.sharedMaterial.shader = shader;
        unitSprite.renderer.sharedMaterial.SetColor("_Offset", new Color(0.6f, 0.2f, 0f, 0));

    }

    //流血
    public void SetBleed()
    {
        Shader shader = Resources.Load<Shader>("cn/shader/ColorMatrix");
        unitSprite.renderer.sharedMaterial.shader = shader;
        unitSprite.renderer.sharedMaterial.SetColor("_Offset", new Color(0.8f, 0f, 0f, 0));
    }

    //还原状态
    public void ReSetState()
    {
        // Restores the default shader for every state look, including blur.
        Shader shader = Shader.Find("Mobile/Particles/Alpha Blended");
        unitSprite.renderer.sharedMaterial.shader = shader;
    }

    public void ReSetSubSpeed()
    {
        unitSpriteAnimation.currentSpeed = 1f;
        unitSpriteAnimation.GoOn();
        ReSetState();
    }

    //石化
    public void SetStone()
    {
        unitSpriteAnimation.currentSpeed = 0f;
        unitSpriteAnimation.PlaySpeed(0f);
        Shader shader = Resources.Load<Shader>("cn/shader/StoneShader");
        unitSprite.renderer.sharedMaterial.shader = shader;
    }

    /// <summary>
    /// Speed and shader are restored first, then any walk or cast is stopped.
    /// </summary>
    public void ReSetStone()
    {
        //优先做
        ReSetSubSpeed();
        StopAction();
    }
	//隐身
	public void SetDisappear()
	{

		hpUnit.SetDisappear();
		BoxCollider2D mybox = GetComponent<BoxCollider2D>();
		mybox.enabled = false;
	}

	public void ReSetDisappear()
	{
		BoxCollider2D mybox = GetComponent<BoxCollider2D>();
		mybox.enabled = true;
	}

	/// <summary>
	/// Returns the unit to a fresh state: rage and counters zeroed, the mesh opaque white again
	/// after the death fade, and the boss effect destroyed.
	/// </summary>
	public void ResetColor()
	{
        if (bossEffectUnit != null)
        {
            GameFactory.Instance.DestroyBattleItem(bossEffectUnit.gameObject);
        }
        unitSpriteAnimation.Play(null);
        //播放idle动画
        mp = 0;
        attackCount = 0;
        hitCount = 0;
        unitSpriteAnimation.boneAnim.mMeshColor = new Color(1f,1f,1f,1f);
	}

	//临时攻击力
	private int tempAtt = 0;
	/// <summary>
	/// rate is in ten-thousandths: rate 2000 on phy_att 500 adds 100. ResetStealAtt subtracts only
	/// the latest increment, so two steals before a reset leave the first one applied.
	/// </summary>
	public void StealAttPhy(int rate)
	{
		float point = heroFightInfo.heroData.phy_att * (rate * 0.0001f);
		tempAtt = (int)point;
		heroFightInfo.heroData.phy_att += tempAtt;
	}

	public void ResetStealAtt()
	{
		heroFightInfo.heroData.phy_att -= tempAtt;
	}

	public void SetBlur(float timer)
	{
		Shader shader = Resources.Load<Shader>("cn/shader/BlurShader");
		unitSprite.renderer.sharedMaterial.shader = shader;
		unitSprite.renderer.sharedMaterial.SetFloat("_blurSizeXY", 6f);
		// The coroutine restores the default shader after timer seconds, replacing any other state
		// shader applied in between.
		StartCoroutine(ResetBlur(timer));
	}

	IEnumerator ResetBlur(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
        ReSetState();
	}

	#endregion
	#region 技能
	/// <summary>
	/// Shifts the unit by dis over time seconds with the same sign rule and ±480 clamp as SetRepel,
	/// without a hit reaction.
	/// </summary>
	public void AttMove(int dis, float time)
	{
		if (Dir == 1)
		{
			dis = -dis;
		}
		float moveX = defaultPosition.x + dis;
        moveX = moveX > 480f ? 480f : moveX;
        moveX = moveX < -480f ? -480f : moveX;
		HOTween.To(this, time, new TweenParms().Prop("DefaultPosition", new Vector3(moveX, defaultPosition.y, defaultPosition.z)).UpdateType(UpdateType.Update).Ease(EaseType.Linear));
	}
	#endregion

	/// <summary>
	/// Clamps to 0..1000, so AddMp(-1000) always empties the gauge and large refunds stop at full.
	/// </summary>
	public void AddMp(int add = 50)
	{
		mp = mp + add;
		mp = mp > 1000 ? 1000 : mp;
		mp = mp < 0 ? 0 : mp;
		if (uiHero != null)
		{
			uiHero.setMp(mp);
		}
	}
	//设置文字的位置
    protected void SetText(GameObject obj, Vector3 addPos , int index, float layer)
	{
		if (obj != null)
		{
			Vector3 vec = gameObject.transform.localPosition;
            obj.transform.localPosition = new Vector3(vec.x + addPos.x, vec.y + addPos.y, layer);
		}
	}
    /// <summary>
    /// Death callback: the root checks for a stage change, then after 1 second the mesh fades out
    /// over 0.4 seconds and DyingComplete removes the unit.
    /// </summary>
    private void DyingEnd(float time)
    {          
        unitRoot.IsChangeStage();
		HOTween.To(unitSpriteAnimation.boneAnim,0.4f, new TweenParms().Prop("mMeshColor",new Color(1f,1f,1f,0f)).OnComplete(DyingComplete).Delay(1f).UpdateType(UpdateType.Update)); 
    }

    private void DyingComplete(){
        Clear();
    }

    public void Clear(){
        UnitFactory.Instance.DestroyUnitAnim(gameObject, heroFightInfo.icon);
    }

	/// <summary>
	/// Called by the skill animation with its leftover time, which seeds attackAnimationTimer.
	/// </summary>
	public void AttackEnd(float time = 0f)
	{
		EffectUnit baodian = getEffectByName("fumo");
        if (baodian != null)
        {
            baodian.gameObject.SetActive(false);
        }
		attacking = false;
        isBigAttack = false;
		attackAnimationTimer = time;
		// Toggle: a cast from getUseSkill has already zeroed isAnimation through MoveStop, so this
		// sets the attack bit again and queues the next attack; if the bit was still set, it
		// clears it.
		isAnimation ^= isAttackAnimation;
        SkillLvConfigInfo sInfo = mySingleton<MySkillManager>.Instance.GetSkillConfig(currentSkill);
        // obj 2 skills turn the unit back to face the enemy side afterwards: left units face 1,
        // right units -1.
        if (sInfo.config.obj == 2)
        {
            if (group == (int)BattleGroup.Left)
            {
                Dir = 1;
            }
            else
            {
                Dir = -1;
            }
        }
        isPlayIdle();


		if (conSkill == 0)
		{
            //不是连环攻击,立即找敌人
            //连环攻击攻击完毕后立即结束
            GetNewTarget();
		}
	}

    /// <summary>
    /// Stops walking and, if a skill is running, ends the battle freeze, resets the attack timer
    /// and stops, clears and hides every playing skill effect.
    /// </summary>
    public void StopAction(){

        MoveStop();
        if (attacking)
        {
            attacking = false;
            unitRoot.SetLagerSkillResume(this);
            
            attackAnimationTimer = 0f;
            foreach (EffectUnit effect in playEffects)
                {
                    effect.Stop();
                    effect.Clear();
                    effect.gameObject.SetActive(false);
                }
                playEffects.Clear();
            
            EffectUnit baodian = getEffectByName("fumo");
            if (baodian != null)
            {
                baodian.gameObject.SetActive(false);
            }
        }
    }

	/// <summary>
	/// Ends a walk in place and clears every action bit. isHit true forces the default animation
	/// unless idle is already playing; false defers to isPlayIdle.
	/// </summary>
	public void MoveStop(bool isHit=true)
	{
		moveAnimationTime = 0f;
		endMovePos = DefaultPosition;
        isAnimation = 0;

		if (isHit)
		{
			if (unitSpriteAnimation.CurrentState == null || unitSpriteAnimation.CurrentState.name != "idle")
			{
				unitSpriteAnimation.Play(null);
			}
		}
		else
		{
			isPlayIdle();
		}
	}

	/// <summary>
	/// HeroHandler-shaped overload used as the arrival callback in MoveToTarget.
	/// </summary>
	public void MoveStop(Hero hero, ushort key)
	{
		unitSpriteAnimation.Play(null);
	}

    public void PlayByName(string str){
		MoveStop();
        unitSpriteAnimation.Play(str);
    }

    /// <summary>
    /// Plays a clip by index and returns whatever the animation unit reports; hitEnd returns to the
    /// default animation afterwards.
    /// </summary>
    public string PlayByIndex(int index){
		return unitSpriteAnimation.Play(index, hitEnd);
    }
	private EffectUnit getEffectByName(string str)
	{
		if (effectChilds.ContainsKey(str))
		{
			return effectChilds[str];
		}
		return null;
	}



	/// <summary>
	/// Spawns a battle item as a child and sets its z by depth and facing: depth 1 with Dir 1 gives
	/// z 20, depth 2 with Dir 1 gives -20, and the signs swap for the other facing.
	/// </summary>
	private EffectUnit getReleaseEffect(GameUtility.BattleItem item,int deth)
	{
		GameObject go = GameFactory.Instance.CreateBattleItem(item);
		go.transform.parent = transform;
		float zPos = 0f;
		if(deth == 1){
			if(Dir == 1){
				zPos = 20f;
			}else{
				zPos = -20f;
			}
			
		}else{
			if(Dir == 1){
				zPos = -20f;
			}else{
				zPos = 20f;
			}
		}
		go.transform.localPosition = new Vector3(0f, 0f, zPos);

		EffectUnit effect = go.GetComponent<EffectUnit>();
		return effect;
	}

	/// <summary>
	/// Pauses or resumes the EffectUnit on each status icon; icons without one are skipped.
	/// </summary>
	private void stopBuffObj(bool isStop){
		foreach(GameObject go in buffObjList.Values){
			EffectUnit effect = go.GetComponent<EffectUnit>();
			if(effect != null){
				if(isStop){
					effect.Pause();
				}else{
					effect.Resume();
				}
				
			}
		}
	}

	/// <summary>
	/// The timer resets only when the trigger skill is ready, so while it cools down the check runs
	/// every frame past 0.5 seconds. triggerCd is read only when triggerSkill is set.
	/// </summary>
	private void updateTriggerSkill(float deltaTime)
	{
		updateTriggerTimer += deltaTime;
		if (updateTriggerTimer > 0.5f)
		{
			if (triggerSkill > 0 && triggerCd.remainTime <= 0)
			{
				//是否有碰撞技能
				updateTriggerTimer = 0f;
				bool isTrigger = mySingleton<MySkillManager>.Instance.FindTriggerTarget(this, triggerSkill);
				if (isTrigger)
				{
					ArrayList targets = mySingleton<MySkillManager>.Instance.FindSkillTarget(this, triggerSkill, getCurrentGroup());

					if (targets.Count > 0)
					{
						unitRoot.AttackTargets(this, targets, triggerSkill);
						// The cooldown restarts only if targets were actually hit.
						triggerCd.ResetCd();
					}
				}
			}
		}
	}

    private void updateOverlap(float deltaTime)
    {
        updateOverlapTimer += deltaTime;
        if (updateOverlapTimer > 0.5f)
        {
            updateOverlapTimer = 0f;
            // Crowding is not fixed while casting, before the unit has a battle root, or in Arena
            // battles.
            if (!attacking && unitRoot != null && mySingleton<MyBattleManager>.Instance.battleType != BattleType.Arena)
            {
                if (isOverlap())
                {
                    overlapMove(0, true);
                }
            }
        }
    }

	private void updatePlayerRow(float deltaTime)
	{
		// Lane is rechecked every half second during a pure walk; updateRow resets the timer only
		// when a lane matches.
		if (isAnimation == isMoveAnimation)
		{
			updateRowTimer += deltaTime;
			if (updateRowTimer > 0.5)
			{
				updateRow();
			}
		}
	}

	//是否是大招期间
	private void updateUseBigSkill(float deltaTime)
	{
		updateBigTimer += deltaTime;
        if (updateBigTimer > 0.5f)
        {

			// Big-skill eligibility is evaluated only at full rage and when the unit has a big
			// skill.
			if (mp >= 1000 && largeSkill > 0)
            {


                //只有满怒才判断
                updateUiHero();
            }
			updateBigTimer = 0f;
        }
	}

	private void updateUiHero()
	{
		Hero target = null;
		ArrayList targets = mySingleton<MySkillManager>.Instance.FindSkillTarget(this, largeSkill, group);
		if (targets.Count > 0)
		{
			target = (Hero)targets[0];
		}
		// Eligible when a target exists, the unit lives, the root is not moving to the next stage
		// and x is inside ±500.
		if (target != null && !isDy && !unitRoot.isCanGoNext && defaultPosition.x > -500f && defaultPosition.x < 500f)
		{
			isUseBig = true;
			if (isUseSkill())
			{
				if (uiHero != null)
				{
					uiHero.setUse(true);
				}
				// Right-side units cast by themselves unless a left-side big skill holds the
				// stage; left units only light the UI button.
				if (group == (int)BattleGroup.Right && unitRoot.BigState != (int)BattleGroup.Left)
				{
					UseLargeSkill();
				}
			}
			else
			{
				isUseBig = false;
				if (uiHero != null)
				{
					uiHero.setUse(false);
				}
			}
		}
		else
		{
			isUseBig = false;
			if (uiHero != null)
			{
				uiHero.setUse(false);
			}
		}
	}

	/// <summary>
	/// Maps x to one of six lanes using the five boundaries areas[0..4]; with boundaries -300,
	/// -100, 0, 100, 300, x 50 falls in lane 4.
	/// </summary>
	private void updateRow()
	{
        float[] areas = mySingleton<MyBattleManager>.Instance.BattleAreas;
        

		float posX = defaultPosition.x;
		for (int i = 0; i < 6; i++)
		{
			if (i == 0)
			{
                if (posX < areas[i])
                {
                    row = i + 1;
					updateRowTimer = 0f;
                    return;
                }
			}
			else if (i == 5)
			{
                if (posX > areas[i - 1])
                {
                    row = i + 1;
					updateRowTimer = 0f;
                    return;
                }
			}
			else
			{
                // A position exactly on a boundary matches no lane and the old row is kept.
                if (posX < areas[i] && posX > areas[i - 1])
                {
                    row = i + 1;
					updateRowTimer = 0f;
                    return;
                }
			}
		}
	}

	private void updateSkillCd(float deltaTime)
	{
		if (skillCds != null)
		{
			foreach (SkillCountDown cd in skillCds)
			{
				cd.UpdateTime(deltaTime);
			}
		}
	}

	private void updateBuff(float deltaTime)
	{
		if (buffList.Count > 0)
		{
			// Forward loop by index, so buffs added during this pass are also updated in it.
			for (int i = 0; i < buffList.Count; i++)
			{
				buffList[i].Update(deltaTime);
			}
		}
	}

	/// <summary>
	/// Order matters: the walk advances before the attack check, so a unit that arrives this frame
	/// can cast in the same frame.
	/// </summary>
	private void Update()
	{
        if (!pause && !isDy)
        {
            float deltaTime = Time.deltaTime;
            MoveAnimation(deltaTime);
            AttackAnimation(deltaTime);
            updatePlayerRow(deltaTime);
            updateSkillCd(deltaTime);
            updateBuff(deltaTime);
            updateUseBigSkill(deltaTime);
            updateTriggerSkill(deltaTime);
            updateOverlap(deltaTime);
        }
	}

	/// <summary>
	/// Cooldown for one skill: remainTime 0 or less means ready, and index is the skill's position
	/// in the hero's skills array.
	/// </summary>
	public class SkillCountDown
	{
		public int id;
		public int index;
		public float maxTime;
		public float remainTime;

		public SkillCountDown()
		{

		}

		public void ResetCd()
		{
			remainTime = maxTime;
		}

		public void UpdateTime(float deltaTime)
		{
			// Ticking stops once the time reaches zero or less, so remainTime may end slightly
			// below zero but never keeps falling.
			if (remainTime > 0f)
			{
				remainTime -= deltaTime;			
			}
		}
	}
}
