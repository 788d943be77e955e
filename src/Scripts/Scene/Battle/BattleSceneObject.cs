/*
 * Runs one battle scene: it places both sides' units for each stage, drives their attacks on fixed
 * timers, schedules damage and effects, and decides when a wave is cleared, won, lost or timed
 * out. Stage ids sit in a stack that SetAreaUnit fills at start; LoadBg pops one per stage, and
 * IsChangeStage, GotoNextStage and ChangeStage move the scene from one wave to the next. Unit
 * rosters are shared with MyBattleManager's leftHeros and rightHeros lists, which the attack,
 * halo, overlap and end checks all read. Arrows, effects and drop items are tracked locally so
 * that big-skill pauses, wave changes and pickups can reach every live one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using proto;
using static GameUtility;
using Holoville.HOTween;
using System.Linq;
using HOTween = Holoville.HOTween.HOTween;

public class BattleSceneObject : MonoBehaviour
{
    /// <summary>
    /// Remaining stage ids for this dungeon, pushed in reverse so Pop yields them in configured
    /// order.
    /// </summary>
    private Stack<int> stageStack;
    /// <summary>
    /// Every unit on the field from both sides, clones included; used for attack ticks, depth
    /// sorting, pausing and end-of-battle cleanup.
    /// </summary>
    private List<Hero> heroList = new List<Hero>();
    /// <summary>
    /// Units placed at battle setup (not clones and not units added later); sent with tower
    /// results.
    /// </summary>
    private List<Hero> initHeroList = new List<Hero>();

    /// <summary>
    /// Live arrows, effects and drop items, kept so pause, resume, stop and pickup can reach each
    /// one until its end callback removes it.
    /// </summary>
    private List<Arrows> arrowList = new List<Arrows>();
    private List<DropItemUnit> itemList = new List<DropItemUnit>();
    private List<EffectUnit> effectList = new List<EffectUnit>();

    /// <summary>
    /// Accumulates frame time until it passes intervalTime, then every unit gets one attack step
    /// and it resets; 0.3 gives roughly three attack steps per second of scaled time.
    /// </summary>
    private float intervalTimer = 0f;
    private readonly float intervalTime = 0.3f;

    /// <summary>
    /// Same pattern for depth re-sorting, also every 0.3 seconds.
    /// </summary>
    private float sortTimer = 0f;
    private readonly float sortTime = 0.3f;

    /// <summary>
    /// Seconds left in the current stage; setHeroInit sets it to 90 each time a left unit is
    /// placed, and timerCountHandler counts it down.
    /// </summary>
    private float fightTimer;
    
    private SpriteRenderer sprite;

    public GameObject BgObject;

    public tk2dCamera tkCamera;
    public tk2dCamera uiCamera;

    /// <summary>
    /// Halo skills registered per side by AddHaloSkill, keyed by skill id so each halo is held once
    /// per side.
    /// </summary>
    Dictionary<int, SkillLvConfigInfo> leftHaloSkillMap = new Dictionary<int, SkillLvConfigInfo>();
    Dictionary<int, SkillLvConfigInfo> rightHaloSkillMap = new Dictionary<int, SkillLvConfigInfo>();
    /// <summary>
    /// Units currently casting a big skill; while any remain, every other living unit stays paused.
    /// </summary>
    List<Hero> bigAttackList = new List<Hero>();

    /// <summary>
    /// Left-side unit count right after setup, compared at victory to award two or three stars.
    /// </summary>
    private int leftMax;
    private int dropCount;
    /// <summary>
    /// Set while the move to the next stage is running, so repeated GotoNextStage calls are ignored
    /// until LoadBg clears it.
    /// </summary>
    private bool isGoNext;

    [HideInInspector]
    public UIBattleMenu UIMenu;
    public UIBattleHeroList UIHeroList;
    
    [HideInInspector]
    public bool isCanGoNext = false;
    [HideInInspector]
    public int[] leftCounts;
    [HideInInspector]
    public int[] RightCounts;

    public float MaxY = 40f;
    public float MinY = -70f;
    public float AveY = -110f;
    
    [HideInInspector]
    public int CurrentStage;
    
    public GameObject DropPrefab;
    public GameObject NextBattle;
    public GameObject Chest;

    public GameObject BigMask;
    [HideInInspector]
    public bool isUseBig;
    /// <summary>
    /// Group value of the side whose big skill is running, or 0 when none is.
    /// </summary>
    [HideInInspector]
    public int BigState;

    [HideInInspector]
    public bool isPause = false;

    [HideInInspector]
    public bool isFightEnd;

    [HideInInspector]
    public bool autoFight = false;

    /// <summary>
    /// Reset to 0 by LoadBg for every stage.
    /// </summary>
    [HideInInspector]
    public int firstAtt;
    /// <summary>
    /// Left units that have been removed, collected by RemoveUnits and emptied by clear.
    /// </summary>
    private List<Hero> removeHeroList = new List<Hero>();

    void Awake()
    {
        // Cached here because LoadBg, which runs from Start, swaps this renderer's sprite.
        sprite = BgObject.GetComponent<SpriteRenderer>();

        stageStack = new Stack<int>();
        // The next-wave prompt and big-skill mask start hidden; IsChangeStage and
        // SetLagerSkillPause turn them on.
        NextBattle.SetActive(false);
        BigMask.SetActive(false);

        autoFight = false;
    }

    // Use this for initialization
    void Start()
    {
        // Sets up stages, background and both sides before the first Update can tick attacks
        // against empty rosters.
        SetAreaUnit();
        //背景音乐
        MySoundManager.Instance.AssetBundleDownload("battlebgm", null, SoundType.Bgm, true);
    }

    // Update is called once per frame
    void Update()
    {
        
        // Scaled time, so Time.timeScale 0 freezes every timer below and 1.5 speeds them up during
        // stage transitions.
        float deltaTime = Time.deltaTime;
        //攻击
        if (!isFightEnd)
        {
            // Attacks stop as soon as the wave is resolved, but depth sorting keeps running so
            // moving units still layer correctly.
            if (!isCanGoNext)
            {
                HeroAttackHandler(deltaTime);
            }

            // Sorting is skipped during a big skill, so units keep their depth while the mask is
            // up.
            if (!isUseBig)
            {
                sortLayerHero(deltaTime);
            }
                
            // The countdown halts during a menu pause and after the wave is resolved.
            if (!isPause && !isCanGoNext)
                timerCountHandler(deltaTime); 
        }
    }

    //英雄攻击	
    private void HeroAttackHandler(float deltaTime)
    {
        // No attack step happens unless both sides still have units, so a side that has just been
        // wiped takes no further actions.
        intervalTimer += deltaTime;
        if (intervalTimer > intervalTime && MyBattleManager.Instance.leftHeros.Count > 0 &&
        MyBattleManager.Instance.rightHeros.Count > 0)
        {
            foreach (Hero hero in heroList)
            {
                // With auto fight on, a left unit flagged for its big skill casts it, unless a
                // right-side big skill is already running; every other unit takes a normal attack
                // step.
                if (autoFight && hero.isUseBig && hero.group == (int)BattleGroup.Left)
                {
                    if (BigState != (int)BattleGroup.Right)
                        hero.UseLargeSkill();
                }
                else
                {
                    hero.AttackExec();
                }
            }
            // Reset to 0 rather than reduced, so time beyond the 0.3 second threshold is dropped.
            intervalTimer = 0;
        }
    }

    //英雄层级排序	
    private void sortLayerHero(float deltaTime)
    {
        sortTimer += deltaTime;
        if (sortTimer > sortTime)
        {
            // Sorts by ascending local y, then gives each living unit a z equal to its position in
            // the sorted list, so depth follows vertical position; dead units keep their z but
            // still use up an index.
            heroList.Sort(sortHero);
            Hero[] arr = heroList.ToArray();
            for (int i = 0; i < arr.Length; i++)
            {
                if (!arr[i].IsDy)
                {
                    Vector3 pos = arr[i].DefaultPosition;
                    pos.z = i;
                    arr[i].DefaultPosition = pos;
                }
            }
            sortTimer = 0;
        }
    }

    private void timerCountHandler(float deltaTime)
    {
        // The timer UI shows the raw value, which can go below zero before the check below ends
        // the fight.
        fightTimer -= deltaTime;

        MyUIManager.Instance.UI_Battles.SetTimer(fightTimer);

        // First-type battles never fail on timeout; every other type fails once the timer reaches
        // zero.
        if (fightTimer <= 0 && MyBattleManager.Instance.battleType != BattleType.First)
            fightFail();
    }
    
    //按Y坐标由小到大排序
    int sortHero(Hero h1, Hero h2)
    {
        // Compares by local y for sortLayerHero; ascending order.
        Vector3 pos = h1.gameObject.transform.localPosition;
        return pos.y.CompareTo(h2.gameObject.transform.localPosition.y);
    }
    
    /// <summary>
    /// The parameters are declared in swapped order, so the comparison runs on the second argument
    /// first and the list sorts by descending x; the rightmost unit comes first.
    /// </summary>
    int sortHeroByX(Hero h2, Hero h1)
    {
        Vector3 pos = h1.gameObject.transform.localPosition;
        return pos.x.CompareTo(h2.gameObject.transform.localPosition.x);
    }
    /// <summary>
    /// Orders server hero records by their seq field, ascending.
    /// </summary>
    int sortHeroBySeq(p_hero h1,p_hero h2)
    {
        return h1.seq.CompareTo(h2.seq);
    }

    /// <summary>
    /// Chooses how a skill is shown and delivered from its config type. Shockwave, Clocked,
    /// ArrowRain and Cannon hand the whole job to their effect component; AOE and the remaining
    /// cases schedule damage here through showAttack. target must hold at least one Hero for every
    /// type after AOE, because target[0] is read unchecked.
    /// </summary>
    public void AttackTargets(Hero hero, System.Collections.ArrayList target, int skillId)
    {
        int attType = hero.heroFightInfo.attType;
        SkillLvConfigInfo skillConfig = MySkillManager.Instance.GetSkillConfig(skillId);
        // Shockwave is spawned at the scene root and its component handles targets and damage
        // itself.
        if (skillConfig.config.type == (int)SkillType.Shockwave)//震荡波
        {
            GameObject ao2 = playEffect(skillConfig.config.icon, Vector3.zero, transform);
            Shockwave wave = ao2.GetComponent<Shockwave>();
            wave.ShowWave(hero, skillConfig, removeEffectUnit);
            return;
        }
        // Clocked is parented to the caster so it follows the caster's position and facing.
        if (skillConfig.config.type == (int)SkillType.Clocked)//旋转
        {
            GameObject aof = playEffect(skillConfig.config.icon, Vector3.zero, hero.transform, removeEffectUnit, hero.Dir);
            ClockedEffect clock = aof.GetComponentInChildren<ClockedEffect>();
            clock.ShowClocked(hero, skillConfig, removeEffectUnit);
            return;
        }
        // AOE plays its effect at the scene origin and applies every effect to all targets
        // together after attack_interval milliseconds.
        if (skillConfig.config.type == (int)SkillType.AOE)
        {
            GameObject ao = playEffect(skillConfig.config.icon, Vector3.zero, transform);
            AoEEffect effect = ao.GetComponentInChildren<AoEEffect>();
            showAttack(target, hero, skillConfig, skillConfig.effects, skillConfig.config.attack_interval * 0.001f);
            return;
        }

        // Index 0 is the main target for projectiles and positioned effects below.
        Hero attackTarget = (Hero)target[0];
        //主动技能 
        if (skillId < 1000 && attType > 0)
        {
            // Skill ids below 1000 with a positive attack type fire an arrow whose style comes
            // from the unit's attType; removeArrow drops it from arrowList when it finishes.
            GameObject ao = GameFactory.Instance.CreateBattleItem(BattleItem.Arrow);
            ao.transform.parent = transform;
            ao.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            Arrows arrow = ao.GetComponentInChildren<Arrows>();
            arrow.ShowArrows(hero, attackTarget, skillConfig, removeArrow, attType);
            arrowList.Add(arrow);
            return;
        }

        //弓箭手普通攻击
        if (skillConfig.config.type == (int)SkillType.Arrows)
        {
            // Ordinary arrow skills fire the same projectile but take the arrow style from the
            // skill's skill_class.
            GameObject ao1 = GameFactory.Instance.CreateBattleItem(BattleItem.Arrow);
            ao1.transform.parent = transform;
            ao1.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            Arrows arrow2 = ao1.GetComponentInChildren<Arrows>();
            arrow2.ShowArrows(hero, attackTarget, skillConfig, removeArrow, skillConfig.config.skill_class);
            arrowList.Add(arrow2);
            return;
        }
        //箭雨
        if (skillConfig.config.type == (int)SkillType.ArrowRain)
        {
            GameObject ao = playEffect(skillConfig.config.icon, Vector3.zero, transform);
            ArrowsEffect arrows = ao.GetComponent<ArrowsEffect>();
            arrows.ShowArrows(hero, attackTarget, skillConfig, removeEffectUnit);
            return;
        }

        // Cannon receives the list returned for the caster's own group instead of the target list.
        if (skillConfig.config.type == (int)SkillType.Cannon)
        {
            GameObject ao = playEffect(skillConfig.config.icon, Vector3.zero, transform);
            CatapultEffect effect = ao.GetComponent<CatapultEffect>();
            effect.ShowCatapult(hero, MyBattleManager.Instance.GetHeroListByGroup(hero.group)
                , skillConfig, removeEffectUnit);
            return;
        }

        //白虎
        float delay = skillConfig.config.attack_interval * 0.001f;
        if (skillConfig.config.type == (int)SkillType.Single)
        {
            // special_effects 1 attaches the effect to the caster; otherwise a Single effect is
            // drawn at the target's x, at y 0 and z -10.
            if (skillConfig.config.special_effects == 1)
            {
                playEffect(skillConfig.config.icon, Vector3.zero, hero.transform, removeEffectUnit, hero.Dir);
            }
            else
            {
                Vector3 pos = new Vector3(attackTarget.DefaultPosition.x, 0, -10);
                playEffect(skillConfig.config.icon, pos, transform, removeEffectUnit, hero.Dir);
            }

        }
        if (skillConfig.config.type == (int)SkillType.Aoe)
        {
            if (skillConfig.config.special_effects == 1)
            {
                playEffect(skillConfig.config.icon, Vector3.zero, hero.transform, removeEffectUnit, hero.Dir);
            }
            else
            {
                playEffect(skillConfig.config.icon, Vector3.zero, transform, removeEffectUnit, hero.Dir);
            }
        }

        // Damage timing follows effect_sxfs. SameTime applies all effects once after delay.
        // OneByOne applies each effect alone at delay times its position plus one; with a 0.5
        // second delay and three effects they land at 0.5, 1.0 and 1.5 seconds, and an effect with
        // eff_id 0 or less is skipped but its time slot still counts. SameTimeNTimes applies all
        // effects att_times times, one delay apart.
        if (skillConfig.config.effect_sxfs == (int)SkillEffectType.SameTime)//同时生效				
        {
            showAttack(target, hero, skillConfig, skillConfig.effects, delay);
        }
        else if (skillConfig.config.effect_sxfs == (int)SkillEffectType.OneByOne)//依次生效
        {
            for (int j = 0; j < skillConfig.effects.Count; j++)
            {
                if (skillConfig.effects[j].eff_id > 0)
                {
                    float t = delay * (j + 1);
                    List<EffectConfigInfo> list = new List<EffectConfigInfo>();
                    list.Add(skillConfig.effects[j]);
                    showAttack(target, hero, skillConfig, list, t);
                }
            }
        }
        else if (skillConfig.config.effect_sxfs == (int)SkillEffectType.SameTimeNTimes)//同时生效N次
        {
            for (int i = 0; i < skillConfig.config.att_times; i++)
            {
                float t1 = delay * (i + 1);
                showAttack(target, hero, skillConfig, skillConfig.effects, t1);
            }
        }
    }

    //计算伤害
    private void showAttack(System.Collections.ArrayList target, Hero hero,
        SkillLvConfigInfo skillConfig, List<EffectConfigInfo> effects, float delay)
    {

        // Damage for each target is calculated now, when the attack is scheduled, and only applied
        // after the delay; later changes to either unit do not alter the number.
        DamageType damageType;
        int damage = 0;

        foreach (Hero current in target)
        {
            System.Collections.ArrayList list;
            //计算伤害
            damage = MyBattleManager.Instance.CalculateDamage(hero, current, skillConfig, effects, out damageType, out list);
            //实施伤害
            StartCoroutine(WaitAndDamage(delay, hero, current, damage, damageType, skillConfig, list));
        }
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so pending damage is held while timeScale is 0 and arrives
    /// sooner while it is 1.5.
    /// </summary>
    IEnumerator WaitAndDamage(float waitTime, Hero hero, Hero current, int damage, 
        DamageType damageType, SkillLvConfigInfo skillConfig,System.Collections.ArrayList list)
    {
        yield return new WaitForSeconds(waitTime);

        showDamage(hero, current, damage, damageType, skillConfig, list);
    }

    //实施伤害
    private void showDamage(Hero hero, Hero current,
        int damage, DamageType damageType, SkillLvConfigInfo skillConfig, System.Collections.ArrayList list)
    {
        // Applies the pre-calculated damage and extra data to the target before the hit effect is
        // played.
        current.ReceiveAttack(damage, hero, damageType, skillConfig, list);
        //显示伤害数值
        string icon = skillConfig.config.icon + "99";
        playEffect(int.Parse(icon), current.DefaultPosition, transform, removeEffectUnit);

        // When the target died from this hit and the attacker is not mid-attack, it picks a new
        // target right away instead of waiting for its next step.
        if (current.IsDy && !hero.IsAttacking)
        {
            hero.GetNewTarget();
        }
    }

    //播放特效
    private GameObject playEffect(int icon, Vector3 postion, Transform tran,
        EffectUnit.EffectEndHandler removeEffectUnit = null,int dir = 1)
    { 
        // Creates the effect object; a null result is returned as is without parenting or
        // tracking.
        GameObject obj = UnitFactory.Instance.CreateUnitAnim(icon);
        if (obj != null)
        {
            // Parented first so the position below is local to tran; rotation is reset to zero.
            obj.transform.parent = tran;
            obj.transform.localPosition = postion;
            obj.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
            EffectUnit effectUnit = obj.GetComponent<EffectUnit>();
            // Only objects carrying an EffectUnit are given a direction, started and tracked; the
            // callback passed in normally removes the unit from effectList when it ends.
            if (effectUnit != null)
            {
                effectUnit.Dir = dir;
                effectUnit.Play(removeEffectUnit);
                effectList.Add(effectUnit);
            }       
        }
        return obj;       
    }

    

    //移除特效
    private void removeEffectUnit(EffectUnit unit)
    {
        effectList.Remove(unit);
    }

    //移除弓箭
    private void removeArrow(Arrows arrow)
    {
        arrowList.Remove(arrow);
    }

    //菜单暂停
    public void GlobalPause()
    {
        // A time scale of 0 freezes Update timers, delayed damage and tweens together; the battle
        // menu's resume action is bound to GoOn, which sets it back to 1.
        Time.timeScale = 0;
        isPause = true;
        UIMenu = MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_BattleMenu) as UIBattleMenu;
        UIMenu.ResumeHandler = GoOn;
    }

    /// <summary>
    /// The flag argument is not read; this overload pauses time without opening the menu.
    /// </summary>
    public void GlobalPause(bool isUi)
    {
        Time.timeScale = 0;
        isPause = true;
    }

    //继续
    public void GoOn()
    {
        // Undoes either GlobalPause; it does not touch the per-unit pauses set by a big skill.
        Time.timeScale = 1;
        isPause = false;
    }

    //全局恢复
    private void GlobalResume()
    {
        // Clears the per-unit, arrow and effect pauses that SetLagerSkillPause sets; time scale is
        // left as it is.
        foreach (Hero hero in heroList)
            hero.Pause = false;
        foreach (Arrows arrow in arrowList)
            arrow.Pause(false);
        foreach (EffectUnit effect in effectList)
            effect.Resume();
    }

    //大招暂停
    public void SetLagerSkillPause(Hero current)
    {
        // Several big skills can overlap: each caster is added once to bigAttackList and the
        // freeze lasts until the last one has resumed.
        BigMask.SetActive(true);
        BigState = current.group;
        isUseBig = true;
        if (!bigAttackList.Contains(current))
            bigAttackList.Add(current);

        foreach (Hero hero in heroList)
        {
            // Casters and dead units stay unpaused; every other living unit is frozen, along with
            // all arrows and effects in flight.
            if (!(bigAttackList.Contains(hero)) && !hero.IsDy)
            {
                hero.Pause = true;
            }
            else
            {
                hero.Pause = false; 
            }
        }
            
        foreach (Arrows arrow in arrowList)
            arrow.Pause(true);
        foreach (EffectUnit effect in effectList)
            effect.Pause();
    }

    //大招恢复
    public void SetLagerSkillResume(Hero current)
    {
        // In Normal battles a right-side caster's resume is ignored here, so only left-side
        // casters release the freeze.
        if (MyBattleManager.Instance.battleType == BattleType.Normal
        && current.group == (int)BattleGroup.Right) return;

        if (bigAttackList.Contains(current))
            bigAttackList.Remove(current);

        // The mask, BigState and isUseBig reset and everything resumes only when no caster
        // remains.
        if (bigAttackList.Count == 0)
        {
            BigMask.SetActive(false);
            BigState = 0;
            isUseBig = false;
            GlobalResume();
        }
    }

    //跳转下一关
    public void GotoNextStage()
    {
        // if the screen is doing the change behavior, stop any operation
        if (isGoNext) return;
        isGoNext = true;

        NextBattle.SetActive(false);
        // leftList refers to heroList itself, so this sort reorders heroList in place: descending
        // x, rightmost unit first.
        List<Hero> leftList = heroList;
        leftList.Sort(sortHeroByX);
        ushort seq = 1;

        float posX;
        ushort key;

        //清除掉落物
        foreach (DropItemUnit item in itemList)
        {
            GetDropItem(item);
            item.CancelInvoke();
        }
        itemList.Clear();

        // The walk-off plays at 1.5 times speed; ChangeStage sets the scale back to 1.
        Time.timeScale = 1.5f;
        foreach (Hero hero in leftList)
        {
            hero.Recovery();
            // The first, rightmost unit walks to x 512 (1024 / 2 in integer math) with key 2;
            // every other unit moves one screen width, 1024, to the right with key 1. Only the key
            // 2 arrival starts the stage change.
            if (seq == 1)
            {
                posX = 1024 / 2;
                key = 2;
            }
            else
            {
                posX = hero.DefaultPosition.x + 1024;
                key = 1;
            }
            hero.MoveTo(new Vector3(posX, hero.DefaultPosition.y, hero.DefaultPosition.z), nextStageMoveStop, key);
            seq++;
        }
    }

    private void nextStageMoveStop(Hero hero, ushort key)
    {
        // When the lead unit arrives, every unit is stopped and the next stage is loaded, whether
        // or not the others have finished moving.
        if (key == 2)
        {
            foreach (Hero item in heroList)
                item.MoveStop(true);
            ChangeStage();
        }
    }

    //更换战斗场景
    public void ChangeStage()
    {
        Time.timeScale = 1;
        // LoadBg must come first: it pops the next stage and returns the stage id that picks the
        // monster list. Survivors are re-placed before monsters spawn, then halos are applied to
        // both new rosters.
        int id = LoadBg();
        SetNextHeroUnits();
        SetMonsterUnits(MyDungeonManager.Instance.GetMonList(id));
        SetHaloSkill();
    }

    //战斗是否需要更换场景
    public void IsChangeStage()
    {
        // Each wave is resolved at most once; LoadBg clears the flag for the next stage.
        if (isCanGoNext)
            return;
        
        // Victory needs an empty stage stack and no right units. Since this check comes first, the
        // cleared-wave branch below is reached only while stages remain, so LoadBg's Pop there
        // always has a stage to take.
        if (stageStack.Count == 0 && MyBattleManager.Instance.rightHeros.Count == 0)
        {
            isCanGoNext = true;
            isFightEnd = true;
            GlobalResume();
            BattleEnd();
            MySoundManager.Instance.AssetBundleDownload("victory", null, SoundType.Se, true);
            StartCoroutine(WaitAndPrint(2.8f));
            return;
        }

        // Defeat: Tower, First and both arena types play the victory-state cleanup and report
        // after 2.8 seconds; other battle types stop music, end skills, play the lose sound and
        // report a dungeon failure at once.
        if (MyBattleManager.Instance.leftHeros.Count == 0)
        {
            //全局恢复
            GlobalResume();
            if (MyBattleManager.Instance.battleType == BattleType.Tower
            || MyBattleManager.Instance.battleType == BattleType.First
            || MyBattleManager.Instance.battleType == BattleType.ArenaChallenge
            || MyBattleManager.Instance.battleType == BattleType.ArenaRecord)
            {
                BattleEnd();
                if (MyBattleManager.Instance.battleType == BattleType.First)
                {
                    //触发引导事件
                    MyTutorialManager.Instance.SendEvent(TutorialEventType.BattleEnd, MyBattleManager.Instance.DungeonId);
                }
                StartCoroutine(WaitAndFinish(2.8f));
            }
            else
            {
                MySoundManager.Instance.StopMusic();
                foreach (Hero hero in heroList)
                {
                    hero.SkillEnd();
                    hero.isUseBig = false;
                }
                MySoundManager.Instance.AssetBundleDownload("lose", null, SoundType.Se, true);
                MyNetManager.Instance.dungeonController.FinishDungeon((int)BattleResult.Fail, 0);
            }
            isCanGoNext = true;
            isFightEnd = true;
        }
        else
        {
            // Wave cleared with stages left: effects are stopped and dropped, big skills and UI
            // use flags reset, and clones removed.
            if (MyBattleManager.Instance.rightHeros.Count == 0)
            {
                foreach (EffectUnit unit in effectList)
                    unit.Stop();
                effectList.Clear();

                // Clones are gathered first and removed afterwards because RemoveUnits removes
                // from heroList, which cannot be changed while the foreach above walks it.
                System.Collections.ArrayList bigList = new System.Collections.ArrayList();
                foreach (Hero hero in heroList)
                {
                    hero.SkillEnd();
                    //速度恢复
                    hero.isUseBig = false;
                    if (hero.uiHero != null)
                        hero.uiHero.setUse(false);

                    if (hero.cloneType > 0)
                    {
                        bigList.Add(hero);
                    }
                }

                foreach (Hero hero in bigList)
                {
                    RemoveUnits(hero);

                    hero.Clear();
                }
                bigList.Clear();
                NextBattle.SetActive(true);

                isCanGoNext = true;

                //触发引导事件
                MyTutorialManager.Instance.SendEvent(TutorialEventType.NextWave, CurrentStage);

                // With auto fight on the next stage starts at once; otherwise the NextBattle
                // prompt waits for the player.
                if(autoFight)
                    GotoNextStage();
            }
        }
    }

    IEnumerator WaitAndFinish(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Defeat report after a delay: Tower sends a fail result with the initial roster, First
        // and ArenaRecord return to the city scene, and any other type, ArenaChallenge in
        // practice, reports a failed challenge.
        if (MyBattleManager.Instance.battleType == BattleType.Tower)
        {
            MyNetManager.Instance.towerController.SendBattleResult(initHeroList, (int)BattleResult.Fail);
        }
        else if (MyBattleManager.Instance.battleType == BattleType.First)
        {
            (MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(GameStart.CityScene, null);
        }
        else if (MyBattleManager.Instance.battleType == BattleType.ArenaRecord)
        {
            (MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(GameStart.CityScene, null);
        }
        else
        {
            MyNetManager.Instance.arenaController.ChallengeResult((int)BattleResult.Fail, 0);
        }
    }

    IEnumerator WaitAndPrint(float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        // Victory report: Tower and ArenaChallenge send win results, ArenaRecord returns to the
        // city scene, and any other type reports a dungeon win with a star rating.
        if (MyBattleManager.Instance.battleType == BattleType.Tower)
        {
            MyNetManager.Instance.towerController.SendBattleResult(initHeroList, (int)BattleResult.Win);
        }
        else if (MyBattleManager.Instance.battleType == BattleType.ArenaChallenge)
        {
            MyNetManager.Instance.arenaController.ChallengeResult((int)BattleResult.Win, MyBattleManager.Instance.ArenaNum);
        }
        else if (MyBattleManager.Instance.battleType == BattleType.ArenaRecord)
        {
            (MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_Loading) as UILoading).LoadScene(GameStart.CityScene, null);
        }
        else
        {
            int star;
            //3星判断
            if (MyBattleManager.Instance.leftHeros.Count < leftMax)
            {
                star = 2;
            }
            else
            {
                star = 3;
            }
            MyNetManager.Instance.dungeonController.FinishDungeon((int)BattleResult.Win, star);
            foreach (Hero hero in heroList)
            {
                DestroyObject(hero.gameObject); 
            }
        }
    }

    //战斗失败
    private void fightFail()
    {
        // Called when the stage timer runs out. Every unit object is destroyed, then Tower and
        // arena types report through WaitAndFinish with no delay, and all others report a dungeon
        // failure directly.
        isFightEnd = true;
        foreach (Hero hero in heroList)
            DestroyObject(hero.gameObject);
        if (MyBattleManager.Instance.battleType == BattleType.Tower || MyBattleManager.Instance.battleType == BattleType.ArenaChallenge || MyBattleManager.Instance.battleType == BattleType.ArenaRecord)
            StartCoroutine(WaitAndFinish(0f));
        else
            MyNetManager.Instance.dungeonController.FinishDungeon((int)BattleResult.Fail, 0);
    }

    //战斗结束
    private void BattleEnd()
    {
        // Ends big-skill state and UI use marks, plays each unit's victory animation, and stores
        // each unit's total damage in damageMap under its id.
        MySoundManager.Instance.StopMusic();
        foreach (Hero hero in heroList)
        {
            //移除暂停英雄
            bigAttackList.Clear();
            BigMask.SetActive(false);
            isUseBig = false;
            BigState = 0;
            if (hero.uiHero != null)
                hero.uiHero.setUse(false);
            hero.PlayByName("victory");
            hero.Recovery();
            MyBattleManager.Instance.damageMap[hero.id] = hero.totalDamage;
        }
    }

    private void autoFightClick()
    {
        // Bound to the hero-list UI button in SetAreaUnit; flips auto fight on or off.
        autoFight = !autoFight;
    }

    //战场初始化,设置场景信息
    public void SetAreaUnit()
    {
        // Fills the stage stack, loads the first stage, then builds the left side and the right
        // side according to battle type, applies halos, and records leftMax.
        DungeonInfo info = MyBattleManager.Instance.GetCurrentDungeon();

        int count = info.stages.Length;
        // Pushed from the end backwards so Pop returns stages[0] first; ids of 0 or less are
        // skipped. For stages {11, 12, 0} the stack pops 11 and then 12.
        for (int i = count - 1; i >= 0; i--)
        {
            if (info.stages[i] > 0)
            {
                stageStack.Push(info.stages[i]);
            }
        }
        int id = LoadBg();

        dropCount = 0;
        initHeroList.Clear();
        heroList.Clear();

        //战场显示UI
        UIHeroList = MyUIManager.Instance.UI_Control.ShowUI(UIConfig.ui_BattleHeroList) as UIBattleHeroList;
        // The UI list's item click toggles auto fight.
        UIHeroList.item.OnClick += autoFightClick;

        // First battle: configured monsters fight on the left and the hero UI is hidden.
        if (MyBattleManager.Instance.battleType == BattleType.First)
        {
            UIHeroList.UIMainMode = UIMainMode.None;
            UIHeroList.gameObj.SetActive(false);
            SetLeftMonsterUnits(MyBattleManager.Instance.firstIds);
        }
        else if (MyBattleManager.Instance.battleType == BattleType.ArenaRecord)
        {
            autoFight = true;
            UIHeroList.gameObj.SetActive(false);
            // In a replay the left side shows its UI only when AttOrDef is 1, and the right side
            // only when it is 2.
            bool isShowUIGroup = MyBattleManager.Instance.AttOrDef == 1;
            SetArenaRecordUnits((int)BattleGroup.Left, isShowUIGroup);
        }
        else
        {
            if (MyBattleManager.Instance.battleType == BattleType.Normal)
            {
                DungeonState dungeonState = MyDungeonManager.Instance.GetDungeonState(
                    MyBattleManager.Instance.DungeonId).Value;
                // In Normal battles the hero list UI appears only once the dungeon already has a
                // three-star record.
                if (dungeonState.dungeonState != null && dungeonState.dungeonState.star == (int)DungeonStarType.Three)
                {
                    UIHeroList.gameObj.SetActive(true);
                }
                else
                {
                    UIHeroList.gameObj.SetActive(false);
                }
            }
            else if (MyBattleManager.Instance.battleType == BattleType.ArenaChallenge)
            {
                autoFight = true;
                UIHeroList.gameObj.SetActive(false);
            }
            SetHeroUnits();
        }

        // Tower and arena challenge fight a server-provided right team in timer mode; replays lay
        // out the recorded defenders; all other types spawn the stage's monsters from the id
        // LoadBg returned.
        if (MyBattleManager.Instance.battleType == BattleType.Tower
        || MyBattleManager.Instance.battleType == BattleType.ArenaChallenge)
        {
            UIHeroList.UIMainMode = UIMainMode.Battle_Timer;
            UIHeroList.gameObj.SetActive(false);
            SetRightHeroUnits();
        }
        else if (MyBattleManager.Instance.battleType == BattleType.ArenaRecord)
        {
            bool isShowUIGroup = MyBattleManager.Instance.AttOrDef == 2;
            SetArenaRecordUnits((int)BattleGroup.Right, isShowUIGroup);
        }
        else
        {
            SetMonsterUnits(MyDungeonManager.Instance.GetMonList(id));
        }
        SetHaloSkill();
        // Taken after both sides are placed, so it counts the starting left roster for the star
        // check.
        leftMax = MyBattleManager.Instance.leftHeros.Count;

        //触发引导事件
        MyTutorialManager.Instance.SendEvent(TutorialEventType.BattleStart, info.id);
    }

    //加载场景资源
    private int LoadBg()
    {
        // Pop throws on an empty stack; IsChangeStage only leads here while stages remain. The
        // wave flags and firstAtt are reset for the new stage.
        CurrentStage = stageStack.Pop();
        MyUIManager.Instance.UI_Battles.SetStageCount(stageStack.Count);
        isCanGoNext = false;
        isGoNext = false;
        firstAtt = 0;
        BattleStage stage = MyDungeonManager.Instance.GetBattleStage(CurrentStage);
        //左右位置互换
        Vector3 vec = BgObject.transform.localScale;
        // A reverted stage mirrors the background horizontally by setting its x scale to -1.
        if (stage.revert == (int)BgRevert.On)
        {
            vec.x = -1;
        }
        else
        {
            vec.x = 1;
        }
        BgObject.transform.localScale = vec;
        Sprite sp = UnitFactory.Instance.CreateBattleBg(stage.scene);
        sprite.sprite = sp;
        // Returns the stage config's id, which selects the monster list, rather than the popped
        // key.
        return stage.id;
    }

    //添加光环
    public void SetHaloSkill()
    {
        // A left halo whose obj is 1 buffs the right side; any other value buffs the left side.
        // Only the first effect of each halo is applied, to units present now.
        foreach (SkillLvConfigInfo info in leftHaloSkillMap.Values)
        {
            List<Hero> list;
            if (info.config.obj == 1)
            {
                list = MyBattleManager.Instance.rightHeros;
            }
            else
            {
                list = MyBattleManager.Instance.leftHeros;
            }
            foreach (Hero hero in list)
            {
                EffectConfigInfo effect = info.effects[0];
                hero.AddHaloBuff(info.id, effect);
            }
        }

        // Right halos use the mirrored rule: obj 1 targets the left side, anything else the right
        // side.
        foreach (SkillLvConfigInfo info in rightHaloSkillMap.Values)
        {
            List<Hero> list;
            if (info.config.obj == 1)
            {
                list = MyBattleManager.Instance.leftHeros;
            }
            else
            {
                list = MyBattleManager.Instance.rightHeros;
            }
            foreach (Hero hero in list)
            {
                EffectConfigInfo effect = info.effects[0];
                hero.AddHaloBuff(info.id, effect);
            }
        }

    }

    /// <summary>
    /// Unregisters a halo from its owner's side and strips its buff from whichever side the same
    /// obj rule picks.
    /// </summary>
    public void RemoveHaloBuff(int id,int group)
    {
        List<Hero> list;
        SkillLvConfigInfo info = MySkillManager.Instance.GetSkillConfig(id);
        if (group == (int)BattleGroup.Left)
        {
            leftHaloSkillMap.Remove(id);
            if (info.config.obj == 1)
            {
                list = MyBattleManager.Instance.rightHeros;
            }
            else
            {
                list = MyBattleManager.Instance.leftHeros;
            }
        }
        else
        {
            rightHaloSkillMap.Remove(id);
            if (info.config.obj == 1)
            {
                list = MyBattleManager.Instance.leftHeros;
            }
            else
            {
                list = MyBattleManager.Instance.rightHeros;
            }
        }
        foreach (Hero hero in list)
        {
            hero.RemoveHaloBuff(info.id);
        }
    }

    //初始化武将
    public HeroFightInfo InitHeroFightInfo(int id)
    {
        // Builds battle stats for an owned hero from its stored data; skills fill a five-slot
        // array in order, so a hero with more than five skills throws here.
        HeroInfo herorInfo = MyHeroManager.Instance.getHeroInfo(id);
        HeroFightInfo info = new HeroFightInfo();
        info.id = id;
        info.heroData = GameUtil.CloneOf(herorInfo.heroData);
        int index = 0;
        info.skills = new int[5];
        foreach (p_hero_skill skill in info.heroData.skills)
        {
            info.skills[index] = skill.skill_id;
            index++;
        }
        HeroConfig config = MyHeroManager.Instance.HeroConfigMap[herorInfo.heroData.hero_tid];
        // Sound effect names are stored as one comma-separated string; mpMax is always 1000.
        info.sounds = config.sound_effect.Split(",".ToCharArray());
        info.icon = config.icon;
        info.row = config.row;
        info.attType = config.att_type;
        info.hpMax = herorInfo.heroData.hp;
        info.mpMax = 1000;
        info.skill_first = config.skill_first;
        return info;
    }

    /// <summary>
    /// Same construction from a server hero record, used for arena, tower and replay units; the
    /// record itself is stored as heroData.
    /// </summary>
    public HeroFightInfo InitHeroFightInfo(p_hero data)
    {
        HeroFightInfo info = new HeroFightInfo();
        info.id = data.id;
        info.heroData = data;
        int index = 0;
        info.skills = new int[5];
        foreach (p_hero_skill skill in info.heroData.skills)
        {
            info.skills[index] = skill.skill_id;
            index++;
        }
        HeroConfig config = MyHeroManager.Instance.HeroConfigMap[data.hero_tid];
        info.sounds = config.sound_effect.Split(",".ToCharArray());
        info.row = config.row;
        info.attType = config.att_type;
        info.hpMax = data.hp;
        info.icon = config.icon;
        info.mpMax = 1000;
        info.skill_first = config.skill_first;
        return info;
    }

    //移除单位
    public void RemoveUnits(Hero hero)
    {
        // Arrows in flight whose id matches the removed unit's id are cleared; clones share their
        // source's id, so removing a clone also clears arrows carrying that id.
        for (int i = 0; i < arrowList.Count; i++)
        {
            //移除飞行中箭矢
            if (arrowList[i].id == hero.id)
            {
                arrowList[i].clear();
            }
        }

        // Halos owned by the removed unit are removed from both the registry and the units they
        // buffed.
        foreach(int id in hero.haloSkills)
        {
            RemoveHaloBuff(id, hero.group);
        }

        heroList.Remove(hero);
        if (hero.uiHero != null)
        {
            hero.uiHero.setUse(false);
        }
        //左边武将阵亡
        if (hero.group == (int)BattleGroup.Left)
        {
            // A fallen left unit's damage total is stored before it leaves the roster.
            MyBattleManager.Instance.damageMap[hero.id] = hero.totalDamage;
            MyBattleManager.Instance.leftHeros.Remove(hero);
            removeHeroList.Add(hero);
        }
        else
        {
            // Removed from rightHeros before drops are checked, so a count of zero below means
            // this was the last right unit of the wave.
            MyBattleManager.Instance.rightHeros.Remove(hero);
            //怪物阵亡，显示掉落物
            List<p_dungeon_drops> drops = MyBattleManager.Instance.GetStageDrops(CurrentStage);
            if (drops != null && drops.Count > 0)
            {
                int idx = 0;
                foreach (p_dungeon_drops drop in drops)
                {  
                    // Drops tied to this monster's id spawn at its position; drops with mon_id 0
                    // spawn only when the last monster falls. idx counts spawned drops so each
                    // gets its own slot.
                    if (drop.mon_id == hero.id)
                    {
                        GameObject obj = GameFactory.Instance.CreateBattleItem(BattleItem.DropItem);
                        DropItemUnit unit = obj.GetComponent<DropItemUnit>();
                        unit.ShowDropItem(hero, idx, drop);
                        itemList.Add(unit);
                        idx++;
                    }
                    if (drop.mon_id == 0 && MyBattleManager.Instance.rightHeros.Count == 0)
                    {
                        GameObject obj = GameFactory.Instance.CreateBattleItem(BattleItem.DropItem);
                        DropItemUnit unit = obj.GetComponent<DropItemUnit>();
                        unit.ShowDropItem(hero, idx, drop);
                        itemList.Add(unit);
                        idx++;
                    }
                }
            }

        }

    }

    //获取掉落物
    public void GetDropItem(p_dungeon_drops drop, Vector3 pos)
    {
        // Shows a single goods item of the drop's type, count 1, flying into the chest.
        GoodsNode node = new GoodsNode();
        node.Id = 1;
        node.TypeId = drop.goods_tid;
        node.Number = 1;
        node.Strengthen = 0;

        GameObject ui = GameObject.Instantiate(DropPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity) as GameObject;
        ui.transform.parent = transform;
        UIGoodsItem item = ui.GetComponent<UIGoodsItem>();
        item.transform.localPosition = pos;
        item.SetData(node);
        ui.transform.localScale = new Vector3(0.3f, 0.3f, 0);
        Sequence sequence = new Sequence();
        // Two tweens in sequence: 0.2 seconds rising 70 units while growing from 0.3 to full
        // scale, then after 0.3 seconds a 0.4 second flight to the chest, shrinking to 0.2;
        // DropComplete then destroys it and counts it.
        sequence.Append(
            HOTween.To(ui.transform, 0.2f, new TweenParms().Prop("localPosition",
        new Vector3(ui.transform.localPosition.x, ui.transform.localPosition.y + 70, 0))
        .Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.Linear)));
        sequence.Append(HOTween.To(ui.transform, 0.4f, new TweenParms().
            Prop("localPosition",
            new Vector3(Chest.transform.position.x, Chest.transform.position.y, 0))
        .Prop("localScale", new Vector3(0.2f, 0.2f, 1f))
        .Ease(EaseType.EaseInExpo)
        .OnComplete(DropComplete, new object[] { ui })
        .Delay(0.3f)));
        sequence.Play();
    }

    //自动拾取掉落物
    public void GetDropItem(DropItemUnit dropItem)
    {
        // Single 0.4 second flight to the chest after a 0.1 second delay; AutoDropComplete counts
        // it and returns it to the factory.
        HOTween.To(dropItem.transform, 0.4f, new TweenParms().
            Prop("localPosition",
            new Vector3(Chest.transform.position.x, Chest.transform.position.y, 0))
        .Prop("localScale", new Vector3(0.2f, 0.2f, 1f))
        .Ease(EaseType.EaseInExpo)
        .OnComplete(AutoDropComplete, new object[] { dropItem })
        .Delay(0.1f));
    }

    public void RemoveDropItem(DropItemUnit dropItem)
    {
        // Removes the item only if it is still tracked.
        if (itemList.Contains(dropItem))
            itemList.Remove(dropItem);
    }

    //自动掉落动画完成
    private void AutoDropComplete(TweenEvent e)
    {
        // Both pickup paths raise the same counter shown in the battle UI.
        dropCount++;
        MyUIManager.Instance.UI_Battles.SetDropCount(dropCount);
        DropItemUnit unit = ((object[])e.parms)[0] as DropItemUnit;
        GameFactory.Instance.DestroyBattleItem(unit.gameObject);
    }

    //掉落动画完成
    private void DropComplete(TweenEvent e)
    {
        dropCount++;
        MyUIManager.Instance.UI_Battles.SetDropCount(dropCount);
        GameObject ui = ((object[])e.parms)[0] as GameObject;
        DestroyObject(ui);

    }

    //使用大招
    void useLargeSkill(UIBattleHero uiHero)
    {
        // Callback given to each hero UI item; fires the big skill of the first left unit whose id
        // matches, which is the earliest added unit with that id when a clone shares it.
        foreach(Hero hero in MyBattleManager.Instance.leftHeros)
        {
            if(hero.id == uiHero.id)
            {
                hero.UseLargeSkill();
                break;
            }
        }
    }

    //添加光环
    public void AddHaloSkill(SkillLvConfigInfo info, int group)
    {
        // Registers once per skill id per side; a duplicate id is ignored. Buffs are applied later
        // by SetHaloSkill.
        if (group == (int)BattleGroup.Left)
        {
            if (!leftHaloSkillMap.ContainsKey(info.id))
            {
                leftHaloSkillMap.Add(info.id, info);
            }
        }
        else
        {
            if (!rightHaloSkillMap.ContainsKey(info.id))
            {
                rightHaloSkillMap.Add(info.id, info);
            }
        }
    }

    //是否重叠
    public bool IsOverlap(Hero hero,out float over)
    {
        // Looks for same-side units in the same row within 30 units of x, and takes the smallest y
        // gap among them. A gap under 20 counts as overlap with over equal to 20 minus the gap; a
        // 12 unit gap gives over 8. With no such neighbour min stays 1000 and the result is false.
        List<Hero> list;
        if (hero.group == (int)BattleGroup.Left)
        {
            list = MyBattleManager.Instance.leftHeros;
        }
        else
        {
            list = MyBattleManager.Instance.rightHeros;
        }
        float min = 1000;
        foreach (Hero item in list)
        {
            if (item != hero)
            {
                float yy = item.DefaultPosition.y;
                float y = hero.DefaultPosition.y;
                float xx = item.DefaultPosition.x;
                float x = hero.DefaultPosition.x;

                if (item.heroFightInfo.row == hero.heroFightInfo.row && Mathf.Abs(xx - x) < 30)
                {
                    float span = Mathf.Abs(yy - y);
                    if (span < min)
                    {
                        min = span;
                    }
                }
            }
        }

        if (min < 20)
        {
            over = 20 - min;
            return true;
        }
        else
        {
            over = 0;
            return false;
        }
    }

    //克隆武将
    public void CloneUnit(Hero hero)
    {
        HeroFightInfo info = new HeroFightInfo();
        // The skills and sounds arrays are assigned by reference, so the clone and its source
        // share them.
        info.id = hero.id;//id不变，used技能时需要id寻找UI
        info.heroData = GameUtil.CloneOf(hero.heroFightInfo.heroData);
        info.skills = hero.heroFightInfo.skills;
        info.sounds = hero.heroFightInfo.sounds;
        info.icon = hero.heroFightInfo.icon;
        info.row = hero.heroFightInfo.row;
        info.attType = hero.heroFightInfo.attType;
        info.hpMax = hero.heroFightInfo.hpMax;
        info.mpMax = hero.heroFightInfo.mpMax;
        info.skill_first = hero.heroFightInfo.skill_first;
        GameObject obj = UnitFactory.Instance.CreateUnitAnim(info.heroData.avatar);
        obj.transform.parent = transform;
        Hero h = obj.GetComponent<Hero>();
        h.id = hero.id;
        h.heroFightInfo = info;
        h.unitRoot = this;
        h.group = hero.group;
        // cloneType 1 marks the unit for removal when the wave is cleared; its hp starts from the
        // source's current Hp and energy 0.
        h.cloneType = 1;
        h.SetSkill();
        h.SetHpUnit(hero.Hp,0);
        // Joins heroList and its side's roster but not initHeroList; no position is set here.
        heroList.Add(h);
        if (h.group == (int)BattleGroup.Left)
        {
            MyBattleManager.Instance.leftHeros.Add(h);
        }
        else
        {
            MyBattleManager.Instance.rightHeros.Add(h);
        }
    }

    //初始化左侧怪物(第一场战斗)
    public void SetLeftMonsterUnits(int[] units)
    {
        //同一排数目
        leftCounts = new int[3];

        for (int i = 0; i < units.Length; i++)
        {
            int id = units[i];
            // Used for the first battle: monster stats fill the left side, and setHeroInit assigns
            // them the left group. Every slot gets a UI item.
            HeroFightInfo info = MyHeroManager.Instance.GetMonsterToHeroFightInfo(id, (int)BattleGroup.Right);
            GameObject obj = UnitFactory.Instance.CreateUnitAnim(info.heroData.avatar);
            obj.transform.parent = transform;
            Hero h = obj.GetComponent<Hero>();
            h.id = id;
            h.heroFightInfo = info;
            h.unitRoot = this;
            heroList.Add(h);
            MyBattleManager.Instance.leftHeros.Add(h);

            setHeroInit(h, leftCounts, i, true);

            setHeroUi(h, i);
        }
    }

    //初始化英雄布阵
    public void SetHeroUnits()
    {
        // Formation slots with id 0 or less are skipped, but i still advances, so each hero keeps
        // its slot's position and UI index; for {5, 0, 9} hero 9 takes slot 2.
        int[] list = MyHeroManager.Instance.GetFormation(MyBattleManager.Instance.battleType);
        leftCounts = new int[3];
        for (int i = 0; i < list.Length; i++)
        {
            if (list[i] > 0)
            {
                HeroInfo info = MyHeroManager.Instance.getHeroInfo(list[i]);
                GameObject obj = UnitFactory.Instance.CreateUnitAnim(info.heroConfig.icon);
                obj.transform.parent = transform;
                Hero h = obj.GetComponent<Hero>();
                h.id = list[i];
                h.heroFightInfo = InitHeroFightInfo(h.id);
                h.unitRoot = this;
                heroList.Add(h);
                initHeroList.Add(h);
                MyBattleManager.Instance.leftHeros.Add(h);

                setHeroInit(h, leftCounts, i, true);
                
                setHeroUi(h, i);
            }
        }

    }

    //初始化战报英雄
    public void SetArenaRecordUnits(int group,bool isShowUi)
    {
        List<p_hero> list;
        if (group == (int)BattleGroup.Left)
        {
            leftCounts = new int[3];
            list = MyBattleManager.Instance.ArenaRecordList;
        }
        else
        {
            RightCounts = new int[3];
            list = MyBattleManager.Instance.ArenaList;
        }
        // Sorted by seq in place, so layout order follows the record's sequence; left units go
        // through setHeroInit and right units through setRightInit.
        list.Sort(sortHeroBySeq);
        int i = 0;
        foreach (p_hero p in list)
        {
            GameObject obj = UnitFactory.Instance.CreateUnitAnim(p.hero_tid);
            obj.transform.parent = transform;
            Hero h = obj.GetComponent<Hero>();
            h.id = p.id;
            h.unitRoot = this;
            h.heroFightInfo = InitHeroFightInfo(p);
            heroList.Add(h);
            if (group == (int)BattleGroup.Left)
            {
                MyBattleManager.Instance.leftHeros.Add(h);
                setHeroInit(h, leftCounts, i, true);
            }
            else
            {
                MyBattleManager.Instance.rightHeros.Add(h);
                setRightInit(h, RightCounts, i);
            }

            if (isShowUi)
                setHeroUi(h, i);

            i++;
        }
    }

    private void setHeroUi(Hero hero, int i)
    {
        // Creates the hero's UI item at slot i and binds its big-skill button to useLargeSkill.
        GameObject ui = UIFactory.Instance.CreateUI(UIConfig.ui_BattleHeroItem);
        UIHeroList.AddHeroUI(ui, i);
        UIBattleHero uiHero = ui.GetComponent<UIBattleHero>();
        uiHero.SetData(hero, useLargeSkill);
        hero.uiHero = uiHero;
    }
    //初始化右方英雄(爬塔)
    public void SetRightHeroUnits()
    {
        List<p_hero> list;
        if (MyBattleManager.Instance.battleType == BattleType.Tower)
        {
            TowerStageInfo info = MyTowerManager.Instance.GetStageInfoByDungeonID(MyBattleManager.Instance.DungeonId);
            list = info.team.hero_list;
        }
        else
        {
            list = MyBattleManager.Instance.ArenaList;
        }
        list.Sort(sortHeroBySeq);
        RightCounts = new int[3];
        int i = 0;
        foreach (p_hero p in list)
        {
            p_hero_attr attr = MyHeroManager.Instance.GetMonsterAttr(MyBattleManager.Instance.battleType, p.id);
            // Units whose stored state has hp 0 or less are skipped but still take a slot index,
            // so survivors keep their positions; a missing state record means full hp in
            // setRightInit.
            if (attr != null && attr.hp <= 0)
            {
                i++;
                continue;
            }
            GameObject obj = UnitFactory.Instance.CreateUnitAnim(p.hero_tid);
            obj.transform.parent = transform;
            Hero h = obj.GetComponent<Hero>();
            h.id = p.id;
            h.unitRoot = this;
            h.heroFightInfo = InitHeroFightInfo(p);
            heroList.Add(h);
            initHeroList.Add(h);
            MyBattleManager.Instance.rightHeros.Add(h);

            setRightInit(h, RightCounts, i);
            i++;
        }
    }

    //初始化怪物阵型
    public void SetMonsterUnits(string[] str)
    {
        RightCounts = new int[3];

        for (int i = 0; i < str.Length; i++)
        {
            // Monster ids come as strings; int.Parse throws on non-numeric text, and ids of 0 or
            // less leave their slot empty.
            int id = int.Parse(str[i]);
            if (id > 0)
            {
                HeroFightInfo info = MyHeroManager.Instance.GetMonsterToHeroFightInfo(id, (int)BattleGroup.Left);
                GameObject obj = UnitFactory.Instance.CreateUnitAnim(info.heroData.avatar);
                obj.transform.parent = transform;
                Hero h = obj.GetComponent<Hero>();
                h.id = id;
                h.unitRoot = this;
                h.heroFightInfo = info;
                heroList.Add(h);
                initHeroList.Add(h);
                MyBattleManager.Instance.rightHeros.Add(h);
                setRightInit(h, RightCounts, i);
            }
        }
    }

    //初始化下一个场景的英雄
    public void SetNextHeroUnits()
    {
        // Survivors are re-placed with consecutive slot indices from 0, closing gaps left by
        // fallen units; isFirst false resets cooldowns instead of hp.
        List<Hero> list = MyBattleManager.Instance.leftHeros;
        leftCounts = new int[3];
        int i = 0;
        foreach (Hero hero in list)
        {
            setHeroInit(hero, leftCounts, i, false);
            i++;
        }
    }

    //初始化次数，英雄显示位置
    private void setHeroInit(Hero hero, int[] counts, int i, bool isFirst)
    {
        // Placing any left unit restarts the stage timer at 90 seconds.
        fightTimer = 90;
        hero.group = (int)BattleGroup.Left;

        if (isFirst)
        {
            // On first placement hp and energy come from stored state when present, else full hp
            // and initial mana.
            hero.SetSkill(); 
            p_hero_attr attr = MyHeroManager.Instance.GetHeroAttr(MyBattleManager.Instance.battleType, hero.id);
            if (attr != null)
            {
                hero.SetHpUnit(attr.hp, attr.energy);
            }
            else
            {
                hero.SetHpUnit(hero.heroFightInfo.hpMax, hero.heroFightInfo.initMp);
            }
        }
        else
        {
            hero.ResetSkillCd();
        }

        // The start point is CoordMap key i + 1. The end point depends on row and slot parity:
        // even slots use key 1, 3 or row + 2 (5 for row 3); odd slots use key 2, 4 or row + 3 (6
        // for row 3). Slot 3 in row 2 starts at key 4, ends at key 4, and gets z -3.
        BattleFirstCoord initCoord = MyBattleManager.Instance.CoordMap[i + 1];
        BattleFirstCoord coord;
        int row = hero.heroFightInfo.row;
        int index;
        if ((i & 1) == 0)//双数
        {
            if (row == 1)
            {
                coord = MyBattleManager.Instance.CoordMap[row];
            }
            else if (row == 2)
            {
                coord = MyBattleManager.Instance.CoordMap[row + 1];
            }
            else
            {
                coord = MyBattleManager.Instance.CoordMap[row + 2];
            }
            index = 0;
        }
        else//单数
        {
            if (row == 1)
            {
                coord = MyBattleManager.Instance.CoordMap[row + 1];
            }
            else if (row == 2)
            {
                coord = MyBattleManager.Instance.CoordMap[row + 2];
            }
            else
            {
                coord = MyBattleManager.Instance.CoordMap[row + 3];
            }
            index = -i;
        }
        hero.DefaultPosition = new Vector3(initCoord.xinit, initCoord.y, index);
        hero.initY = initCoord.y;
        // counts has three entries, so row must be 1 to 3; index is the unit's order within its
        // row.
        hero.index = counts[row - 1] + 1;
        counts[row - 1]++;
        // Starts at the start point's xinit and walks to the end point's x on the same y.
        hero.MoveTo(new Vector3(coord.x, initCoord.y, hero.DefaultPosition.z), hero.MoveStop, 1);
    }

    //初始化怪物显示位置
    private void setRightInit(Hero hero, int[] counts, int i)
    {
        hero.group = (int)BattleGroup.Right;
        hero.SetSkill();
        // Right units always take stored monster state when it exists, else full hp and initial
        // mana.
        p_hero_attr attr = MyHeroManager.Instance.GetMonsterAttr(MyBattleManager.Instance.battleType, hero.id);
        if (attr != null)
        {
            hero.SetHpUnit(attr.hp, attr.energy);
        }
        else
        {
            hero.SetHpUnit(hero.heroFightInfo.hpMax, hero.heroFightInfo.initMp);
        }
        // Right-side keys are offset: start at key i + 7; even slots end at key 7, 9 or row + 8,
        // odd slots at key 8, 10 or row + 9.
        BattleFirstCoord initCoord = MyBattleManager.Instance.CoordMap[i + 7];
        BattleFirstCoord coord;
        int row = hero.heroFightInfo.row;
        int index;
        if ((i & 1) == 0)//双数
        {
            if (row == 1)
            {
                coord = MyBattleManager.Instance.CoordMap[row + 6];
            }
            else if (row == 2)
            {
                coord = MyBattleManager.Instance.CoordMap[row + 7];
            }
            else
            {
                coord = MyBattleManager.Instance.CoordMap[row + 8];
            }
            index = 0;
        }
        else //单数
        {
            if (row == 1)
            {
                coord = MyBattleManager.Instance.CoordMap[row + 7];
            }
            else if (row == 2)
            {
                coord = MyBattleManager.Instance.CoordMap[row + 8];
            }
            else
            {
                coord = MyBattleManager.Instance.CoordMap[row + 9];
            }
            index = -i;
        }
        hero.DefaultPosition = new Vector3(initCoord.xinit, initCoord.y, index);
        // Uses the RightCounts field rather than the counts parameter; every caller passes
        // RightCounts, so they hold the same array. seq is the 1-based slot.
        hero.index = RightCounts[row - 1] + 1;
        hero.seq = i + 1;
        RightCounts[row - 1]++;
        hero.MoveTo(new Vector3(coord.x, initCoord.y, hero.DefaultPosition.z), hero.MoveStop, 1);
    }

    public void clear()
    {
        // Empties the rosters shared with MyBattleManager so the next battle starts with none from
        // this one.
        bigAttackList.Clear();
        removeHeroList.Clear();
        MyBattleManager.Instance.leftHeros.Clear();
        MyBattleManager.Instance.rightHeros.Clear();
        MyBattleManager.Instance.ArenaList.Clear();
    }

    void OnDestroy()
    {
        // Restores normal time, clears the battle type, switches back to the main music, clears
        // rosters and disposes the unit factory when the scene object is destroyed.
        Time.timeScale = 1;
        MyBattleManager.Instance.battleType = BattleType.Kong;
        MySoundManager.Instance.ClearCache();
        MySoundManager.Instance.StopMusic();
        MySoundManager.Instance.AssetBundleDownload("mainbgm", null, SoundType.Bgm, true);
        clear();
        UnitFactory.Instance.Dispose();
    }
}
