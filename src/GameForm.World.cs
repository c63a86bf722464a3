/*
 * Drives one frame of the game world. UpdateWorld first reads rows from a three-column script
 * table: low command values change settings, and higher ones create objects. It then runs a
 * per-type update for every occupied slot of a 64-slot object table, and frees any slot whose
 * object has left the window. Objects live in parallel arrays indexed by slot, and a TemplateId of
 * 0 marks a free slot; each Spawn method fills one slot and the Update method chosen by that
 * TemplateId moves and animates it. Positions are kept in sixteenths of a pixel, so 10240 is x =
 * 640 after the divide by 16. A spawn or update may store its slot in activeSlot and deltas in
 * ShotDeltaX and ShotDeltaY; these are single fields, so only the last writer in a call is kept.
 */
using System;
using System.Windows.Forms;

namespace Arcade
{
    public partial class GameForm : Form
    {
        /// <summary>
        /// Runs in two passes whose order matters. The script pass may fill slots that the update
        /// pass then moves in the same call. The off-screen check for each object runs only after
        /// that object's own update.
        /// </summary>
        private void UpdateWorld()
        {
            bool cond;

            int command;
            int arg1;
            int arg2;
            int screenX;
            int screenY;

            // Starts the call with no slot recorded. A slot stored by a spawn in the script loop
            // is overwritten by the second reset before the update pass.
            this.activeSlot = -1;

            // The loop has no exit test of its own. Each break below ends the script work for this
            // call: a delay, a hold, an occupied slot or the end row. Rows with no delay between
            // them therefore all take effect in one call.
            for (; ; )
            {
                // A SpawnDelay of -1 holds the script while activeCount is above 0. Once the count
                // reaches 0, the checks below let it through and the delay is cleared to 0.
                cond = this.SpawnDelay != -1 || this.activeCount <= 0;

                if (!cond)
                {
                    break;
                }

                // A SpawnDelay of -2 holds the script until PhaseCode is 1 or 2 and laserStage is
                // below 2.
                cond = this.SpawnDelay != -2 || (this.PhaseCode >= 1 && this.PhaseCode <= 2 && this.laserStage < 2);

                if (!cond)
                {
                    break;
                }

                // A positive delay counts down by one per call and stops the script for that call.
                // For N = 2: the call that sets it leaves 1, the next call leaves 0, and the third
                // call reads the next row. Negative values other than -1 and -2 act like 0.
                cond = this.SpawnDelay <= 0;

                if (!cond)
                {
                    this.SpawnDelay--;
                    break;
                }

                // Clearing here turns a released -1 or -2 hold, or any other non-positive value,
                // into 0, so the next pass of the loop sees no delay.
                this.SpawnDelay = 0;
                // scriptRow is the index of the current script row. Each row holds three ints:
                // command, arg1 and arg2.
                command = this.script[this.scriptRow, 0];
                arg1 = this.script[this.scriptRow, 1];
                arg2 = this.script[this.scriptRow, 2];

                // 65535 ends the script. scriptRow is not advanced, so every later frame reads
                // the same end row and sets gameMode to 0 again.
                cond = command == 65535;

                if (cond)
                {
                    this.gameMode = 0;
                    break;
                }

                // Commands with none of the bits in 65280 set (0 to 255 among non-negative values)
                // are settings. They take effect at once and advance scriptRow before the switch.
                // Any other value is handled as a spawn command. A settings value with no case
                // below is passed over without effect.
                cond = (command & 65280) == 0;

                if (cond)
                {
                    this.scriptRow++;
                    switch (command)
                    {
                    case 0:
                        // Number of calls before the next row is read. A 0 continues in this same
                        // call, and -1 or -2 select the holds tested at the top of the loop.
                        this.SpawnDelay = arg1;
                        break;
                    case 1:
                        // arg1 is the index into backgroundParams and arg2 the value stored there.
                        this.backgroundParams[arg1] = arg2;
                        break;
                    case 2:
                        // Bit 15 is always set on the stored pattern.
                        this.backgroundPattern = (arg1 | 32768);
                        break;
                    case 3:
                        // As with backgroundPattern, bit 15 is set on the stored phase code.
                        this.PhaseCode = (arg1 | 32768);
                        break;
                    case 4:
                        // SpawnArgs entries are read by the Spawn methods below when their row
                        // runs, so a value set here affects every later spawn until it is written
                        // again. UpdateTurret also reads SpawnArgs[3] on every call.
                        this.SpawnArgs[arg1] = arg2;
                        break;
                    case 5:
                        this.pauseEnabled = arg1;
                        break;
                    case 6:
                        this.StageCode = arg1;
                        break;
                    case 7:
                        this.PlaySoundEffect(arg1, arg2);
                        break;
                    case 8:
                        this.AddScore(arg1);
                        break;
                    }
                }
                else
                {
                    // A repeatCount of 0 marks the first spawn of a row. arg1 picks the starting
                    // slot, and -1 keeps the slot after the last spawn. arg2 is how many objects
                    // the row creates. Later spawns from the same row skip this setup.
                    cond = this.repeatCount == 0;

                    if (cond)
                    {
                        cond = arg1 == -1;

                        if (!cond)
                        {
                            this.currentSlot = arg1;
                        }

                        this.repeatCount = arg2;
                    }

                    // If the target slot is still in use, the script stops for this call without
                    // advancing. repeatCount is already set, so the next call retries the same
                    // slot and does not reload arg1 or arg2.
                    cond = this.TemplateId[this.currentSlot] == 0;

                    if (!cond)
                    {
                        break;
                    }

                    // Dispatches on the full command value. Several types share a high byte and
                    // differ only in the low byte, as 6144 and 6145 do. A value with no case
                    // spawns nothing but is still counted and moves the slot on below.
                    switch (command)
                    {
                    case 256:
                        this.SpawnTitleLogo(this.currentSlot);
                        break;
                    case 512:
                        this.SpawnMissile(this.currentSlot);
                        break;
                    case 768:
                        this.SpawnCrosser(this.currentSlot);
                        break;
                    case 1024:
                        this.SpawnRoller(this.currentSlot);
                        break;
                    case 1280:
                        this.SpawnSpinner(this.currentSlot);
                        break;
                    case 1536:
                        this.SpawnBomber(this.currentSlot);
                        break;
                    case 1792:
                        this.SpawnChaser(this.currentSlot);
                        break;
                    case 2048:
                        this.SpawnGunner(this.currentSlot);
                        break;
                    case 2304:
                        this.SpawnTurret(this.currentSlot);
                        break;
                    case 4096:
                        this.SpawnFighter(this.currentSlot);
                        break;
                    case 4352:
                        this.SpawnCapsule(this.currentSlot);
                        break;
                    case 4608:
                        this.SpawnDrainer(this.currentSlot);
                        break;
                    case 4864:
                        this.SpawnBouncer(this.currentSlot);
                        break;
                    case 5120:
                        this.SpawnStraightFlyer(this.currentSlot);
                        break;
                    case 5376:
                        this.SpawnSteerer(this.currentSlot);
                        break;
                    case 5632:
                        this.SpawnChainLink(this.currentSlot);
                        break;
                    case 5888:
                        this.SpawnRocket(this.currentSlot);
                        break;
                    case 6144:
                        this.SpawnCore(this.currentSlot);
                        break;
                    case 6145:
                        this.SpawnMine(this.currentSlot);
                        break;
                    case 6400:
                        this.SpawnPatrol(this.currentSlot);
                        break;
                    case 8192:
                        this.SpawnSweeper(this.currentSlot);
                        break;
                    case 8193:
                        this.SpawnGuardian(this.currentSlot);
                        break;
                    case 8448:
                        this.SpawnWallTurret(this.currentSlot);
                        break;
                    case 8704:
                        this.SpawnMiniBoss(this.currentSlot);
                        break;
                    case 8960:
                        this.SpawnBoss(this.currentSlot);
                        break;
                    case 8961:
                        this.SpawnBossGun(this.currentSlot);
                        break;
                    case 8962:
                        this.SpawnBossCannon(this.currentSlot);
                        break;
                    case 8963:
                        this.SpawnBossSpark(this.currentSlot);
                        break;
                    case 8964:
                        this.SpawnBossBeam(this.currentSlot);
                        break;
                    case 8965:
                        this.SpawnBossDrone(this.currentSlot);
                        break;
                    case 9216:
                        this.SpawnBonusStage(this.currentSlot);
                        break;
                    case 9217:
                        this.SpawnBonusTarget(this.currentSlot);
                        break;
                    case 9472:
                        this.SpawnWalker(this.currentSlot);
                        break;
                    case 9728:
                        this.SpawnTerrain(this.currentSlot);
                        break;
                    case 9984:
                        this.SpawnHangingGun(this.currentSlot);
                        break;
                    case 10240:
                        this.SpawnGrower(this.currentSlot);
                        break;
                    case 10496:
                        this.SpawnColumn(this.currentSlot);
                        break;
                    case 12288:
                        this.SpawnFireball(this.currentSlot);
                        break;
                    case 12544:
                        this.SpawnCloud(this.currentSlot);
                        break;
                    case 12800:
                        this.SpawnMirror(this.currentSlot);
                        break;
                    case 12801:
                        this.SpawnMirrorItem(this.currentSlot);
                        break;
                    case 13056:
                        this.SpawnOrbitHub(this.currentSlot);
                        break;
                    case 13057:
                        this.SpawnOrbiter(this.currentSlot);
                        break;
                    case 13312:
                        this.SpawnLaserWall(this.currentSlot);
                        break;
                    case 13313:
                        this.SpawnWrapStar(this.currentSlot);
                        break;
                    case 13568:
                        this.SpawnSentry(this.currentSlot);
                        break;
                    case 13824:
                        this.SpawnPlatform(this.currentSlot);
                        break;
                    case 14080:
                        this.SpawnHopper(this.currentSlot);
                        break;
                    case 14336:
                        this.SpawnSweepBeam(this.currentSlot);
                        break;
                    case 14337:
                        this.SpawnPanelCell(this.currentSlot);
                        break;
                    case 14592:
                        this.SpawnPole(this.currentSlot);
                        break;
                    case 14593:
                        this.SpawnPoleBeam(this.currentSlot);
                        break;
                    case 16384:
                        this.SpawnSwayer(this.currentSlot);
                        break;
                    case 16640:
                        this.SpawnWakingStar(this.currentSlot);
                        break;
                    case 16896:
                        this.SpawnJaw(this.currentSlot);
                        break;
                    case 17152:
                        this.SpawnLinearEnemy(this.currentSlot);
                        break;
                    case 17408:
                        this.SpawnWaveEnemy(this.currentSlot);
                        break;
                    case 17664:
                        this.SpawnSpiralGun(this.currentSlot);
                        break;
                    case 17920:
                        this.SpawnGapWall(this.currentSlot);
                        break;
                    case 18176:
                        this.SpawnFinalBoss(this.currentSlot);
                        break;
                    case 18177:
                        this.SpawnFinalBossPanel(this.currentSlot);
                        break;
                    case 18178:
                        this.SpawnFinalBossBeam(this.currentSlot);
                        break;
                    case 18179:
                        this.SpawnFinalBossFront(this.currentSlot);
                        break;
                    case 18180:
                        this.SpawnFinalBossGun(this.currentSlot);
                        break;
                    case 18181:
                        this.SpawnBeacon(this.currentSlot);
                        break;
                    case 18432:
                        this.SpawnEndingShip(this.currentSlot);
                        break;
                    case 18433:
                        this.SpawnDebris(this.currentSlot);
                        break;
                    case 18434:
                        this.SpawnStreak(this.currentSlot);
                        break;
                    case 18688:
                        this.SpawnTally(this.currentSlot);
                        break;
                    case 38912:
                        this.SpawnEnemyBullet(this.currentSlot);
                        break;
                    case 38913:
                        this.SpawnEnemyBeam(this.currentSlot);
                        break;
                    }

                    // activeCount stops at 64, the number of slots. The off-screen check below
                    // lowers it as objects leave, and the -1 hold waits for it to reach 0.
                    cond = this.activeCount >= 64;

                    if (!cond)
                    {
                        this.activeCount++;
                    }

                    // Slots are handed out round-robin: after slot 63, the next spawn goes to slot
                    // 0.
                    cond = this.currentSlot >= 63;

                    if (!cond)
                    {
                        this.currentSlot++;
                    }
                    else
                    {
                        this.currentSlot = 0;
                    }

                    // When the row's last object has been created, the row is done. Otherwise the
                    // loop repeats and, unless the spawn set SpawnDelay, creates the next object
                    // in this same call.
                    this.repeatCount--;

                    cond = this.repeatCount == 0;

                    if (cond)
                    {
                        this.scriptRow++;
                    }
                }
            }

            // Cleared again, so that only an update in the pass below can leave a slot in
            // activeSlot when the method returns.
            this.activeSlot = -1;

            // Walks slots 0 to 63 in order, so an object in a lower slot is updated first on each
            // call.
            for (int slot = 0; slot < 64; slot++)
            {
                cond = this.TemplateId[slot] == 0;

                if (!cond)
                {
                    // Damage applies only when TargetIndex is not -1 and Timer is between 1 and
                    // 99998. A Timer of 99999, 0 or -1 marks an object this block leaves alone;
                    // such types react to hits, if at all, in their own update.
                    cond = this.TargetIndex[slot] != -1 && this.Timer[slot] > 0 && this.Timer[slot] < 99999;

                    if (cond)
                    {
                        // TargetIndex 0 removes all remaining Timer at once, 14 takes 5, and every
                        // other value takes 10. A Timer of 10, as the missile has, ends after one
                        // 10-point hit. The same Timer needs two calls under 14, and the turret's
                        // 20 needs two 10-point hits.
                        switch (this.TargetIndex[slot])
                        {
                        case 0:
                            this.Timer[slot] = 0;
                            break;
                        case 14:
                            this.Timer[slot] -= 5;
                            break;
                        default:
                            this.Timer[slot] -= 10;
                            break;
                        }

                        // A survivor hit with TargetIndex 14 earns 100 points on that call. A
                        // destroyed object earns its scoreValue unless TargetIndex was 0, and then
                        // SpawnExplosion is called with its slot. The type switch below reads
                        // TemplateId[slot] as it stands after that call.
                        cond = this.Timer[slot] <= 0;

                        if (!cond)
                        {
                            cond = this.TargetIndex[slot] == 14;

                            if (cond)
                            {
                                this.AddScore(100);
                            }
                        }
                        else
                        {
                            cond = this.TargetIndex[slot] == 0;

                            if (!cond)
                            {
                                this.AddScore(this.scoreValue[slot]);
                            }

                            this.SpawnExplosion(slot);
                        }
                    }

                    // The update is chosen by TemplateId. The script switch above has no spawn
                    // case for 39168, so UpdateExplosionFrames runs only for a slot whose
                    // TemplateId was set to that value outside the script loop.
                    switch (this.TemplateId[slot])
                    {
                    case 256:
                        this.UpdateTitleLogo(slot);
                        break;
                    case 512:
                        this.UpdateMissile(slot);
                        break;
                    case 768:
                        this.UpdateCrosser(slot);
                        break;
                    case 1024:
                        this.UpdateRoller(slot);
                        break;
                    case 1280:
                        this.UpdateSpinner(slot);
                        break;
                    case 1536:
                        this.UpdateBomber(slot);
                        break;
                    case 1792:
                        this.UpdateChaser(slot);
                        break;
                    case 2048:
                        this.UpdateGunner(slot);
                        break;
                    case 2304:
                        this.UpdateTurret(slot);
                        break;
                    case 4096:
                        this.UpdateFighter(slot);
                        break;
                    case 4352:
                        this.UpdateCapsule(slot);
                        break;
                    case 4608:
                        this.UpdateDrainer(slot);
                        break;
                    case 4864:
                        this.UpdateBouncer(slot);
                        break;
                    case 5120:
                        this.UpdateStraightFlyer(slot);
                        break;
                    case 5376:
                        this.UpdateSteerer(slot);
                        break;
                    case 5632:
                        this.UpdateChainLink(slot);
                        break;
                    case 5888:
                        this.UpdateDiveAttack(slot);
                        break;
                    case 6144:
                        this.UpdateCore(slot);
                        break;
                    case 6145:
                        this.UpdateLinkedFollower(slot);
                        break;
                    case 6400:
                        this.UpdatePatrol(slot);
                        break;
                    case 8192:
                        this.UpdateSweeper(slot);
                        break;
                    case 8193:
                        this.UpdateGuardianAttack(slot);
                        break;
                    case 8448:
                        this.UpdateWallTurret(slot);
                        break;
                    case 8704:
                        this.UpdateSlide(slot);
                        break;
                    case 8960:
                        this.UpdateBoss(slot);
                        break;
                    case 8961:
                        this.UpdateBossGun(slot);
                        break;
                    case 8962:
                        this.UpdateBossCannon(slot);
                        break;
                    case 8963:
                        this.UpdateBossSpark(slot);
                        break;
                    case 8964:
                        this.UpdateBossBeam(slot);
                        break;
                    case 8965:
                        this.UpdateBossDrone(slot);
                        break;
                    case 9216:
                        this.UpdateBonusStage(slot);
                        break;
                    case 9217:
                        this.UpdateBonusTarget(slot);
                        break;
                    case 9472:
                        this.UpdateWalker(slot);
                        break;
                    case 9728:
                        this.UpdateTerrain(slot);
                        break;
                    case 9984:
                        this.UpdateHangingGun(slot);
                        break;
                    case 10240:
                        this.UpdateGrower(slot);
                        break;
                    case 10496:
                        this.UpdateColumn(slot);
                        break;
                    case 12288:
                        this.UpdateFireball(slot);
                        break;
                    case 12544:
                        this.UpdateCloud(slot);
                        break;
                    case 12800:
                        this.UpdateMirror(slot);
                        break;
                    case 12801:
                        this.UpdateMirrorItem(slot);
                        break;
                    case 13056:
                        this.UpdateOrbitHub(slot);
                        break;
                    case 13057:
                        this.UpdateOrbiter(slot);
                        break;
                    case 13312:
                        this.UpdateLaserWall(slot);
                        break;
                    case 13313:
                        this.UpdateWrapStar(slot);
                        break;
                    case 13568:
                        this.UpdateSentry(slot);
                        break;
                    case 13824:
                        this.UpdateLiftPlatform(slot);
                        break;
                    case 14080:
                        this.UpdateHopper(slot);
                        break;
                    case 14336:
                        this.UpdateSweepBeam(slot);
                        break;
                    case 14337:
                        this.UpdateFollower(slot);
                        break;
                    case 14592:
                        this.UpdateBlink(slot);
                        break;
                    case 14593:
                        this.UpdatePoleBeam(slot);
                        break;
                    case 16384:
                        this.UpdateSway(slot);
                        break;
                    case 16640:
                        this.UpdateWakingStar(slot);
                        break;
                    case 16896:
                        this.UpdateJaw(slot);
                        break;
                    case 17152:
                        this.UpdateLinearEnemy(slot);
                        break;
                    case 17408:
                        this.UpdateBouncingEnemy(slot);
                        break;
                    case 17664:
                        this.UpdateSpiralShooter(slot);
                        break;
                    case 17920:
                        this.UpdateGapWall(slot);
                        break;
                    case 18176:
                        this.UpdateFinalBoss(slot);
                        break;
                    case 18177:
                        this.UpdateFollowerMotion(slot);
                        break;
                    case 18178:
                        this.UpdateAttachedPart(slot);
                        break;
                    case 18179:
                        this.UpdateAttachedGun(slot);
                        break;
                    case 18180:
                        this.UpdateSpreadShot(slot);
                        break;
                    case 18181:
                        this.UpdateBeacon(slot);
                        break;
                    case 18432:
                        this.UpdateEndingShip(slot);
                        break;
                    case 18433:
                        this.UpdateDebris(slot);
                        break;
                    case 18434:
                        this.UpdateStreak(slot);
                        break;
                    case 18688:
                        this.UpdateTally(slot);
                        break;
                    case 38912:
                        this.UpdateEnemyBullet(slot);
                        break;
                    case 38913:
                        this.UpdateEnemyBeam(slot);
                        break;
                    case 39168:
                        this.UpdateExplosionFrames(slot);
                        break;
                    }

                    // Objects with spriteKind -1 are never removed by this check.
                    cond = this.spriteKind[slot] != -1;

                    if (cond)
                    {
                        // Integer division truncates toward zero, so posX values from -15 through
                        // 15 all give screenX 0.
                        screenX = this.posX[slot] / 16;
                        screenY = this.posY[slot] / 16;

                        // An object counts as off screen in four cases: its right edge (screenX
                        // plus HitWidth) is left of 0, its left edge is past WindowWidth, its
                        // sprite's bottom is above 0, or its top is below WindowHeight. With
                        // HitWidth 0, it leaves on the left as soon as screenX is negative.
                        cond = screenX + this.HitWidth[slot] < 0 || screenX > WindowWidth || screenY + this.sprites[this.spriteKind[slot]].Height < 0 || screenY > WindowHeight;

                        if (cond)
                        {
                            // Setting TemplateId to 0 lets the spawn loop reuse the slot, and the
                            // update pass skips the slot from the next call onward.
                            this.spriteKind[slot] = -1;
                            this.TemplateId[slot] = 0;

                            cond = this.activeCount > 0;

                            if (cond)
                            {
                                this.activeCount--;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Places the title object at x = 320 px (5120 / 16) and y = 72 px with zero width. Timer
        /// -1 keeps it out of the damage block, scoreValue 0 gives nothing, and Param 1 is the
        /// first step of its exit slide.
        /// </summary>
        private void SpawnTitleLogo(int slot)
        {
            this.PlaySoundEffect(9, 9);
            this.posX[slot] = 5120;
            this.posY[slot] = 1152;
            this.spriteKind[slot] = 11;
            this.HitWidth[slot] = 0;
            this.AnimFrame[slot] = 192;
            this.Timer[slot] = -1;
            this.scoreValue[slot] = 0;
            this.state[slot] = 0;
            this.Param[slot] = 1;
            this.TemplateId[slot] = 256;
        }

        private void UpdateTitleLogo(int slot)
        {
            int trigger;
            // Bit 0 of FrameFlags is consumed here. Clearing it with -2 (every bit but bit 0)
            // means one set bit gives exactly one trigger, whichever state the object is in.
            bool cond = (this.FrameFlags & 1) == 0;

            if (!cond)
            {
                this.FrameFlags &= -2;
                trigger = 1;
            }
            else
            {
                trigger = 0;
            }

            // State 0 widens the object, state 1 waits for a trigger, and state 2 slides it off to
            // the left.
            switch (this.state[slot])
            {
            case 0:
                // Width grows by 8 per call and reaches 384 after 48 calls. A trigger jumps
                // straight to 384 and is used up here, so it does not also start the exit.
                cond = trigger == 0;
                if (!cond)
                {
                    this.HitWidth[slot] = 384;
                }
                else
                {
                    this.HitWidth[slot] += 8;
                }

                // Keeps the object centred on x = 320 px, with AnimFrame as half the unused width.
                // HitWidth 0 gives posX 5120. HitWidth 384 gives AnimFrame 0 and posX 2048 (128
                // px), so the object spans 128 to 512 px.
                this.AnimFrame[slot] = 192 - this.HitWidth[slot] / 2;
                this.posX[slot] = (128 + this.AnimFrame[slot]) * 16;

                // At full width, StageCode is set to 0 and the object waits for a trigger in state
                // 1.
                cond = this.HitWidth[slot] < 384;
                if (!cond)
                {
                    this.StageCode = 0;
                    this.state[slot] = 1;
                }

                break;
            case 1:
                cond = trigger == 0;

                if (!cond)
                {
                    // A trigger in stage 1 resets score to 0, sets lives to 5 and sets
                    // StageCode to -1 before the object starts leaving.
                    this.PlaySoundEffect(8, 8);
                    this.StageCode = -1;
                    this.score = 0;
                    this.lives = 5;
                    // Shifts the object 8 px right and 2 px down before the slide starts.
                    this.posX[slot] += 128;
                    this.posY[slot] += 32;
                    this.state[slot] = 2;
                }

                break;
            case 2:
                // Slides left by a step that doubles on each call (1, 2, 4, ...), so it has moved
                // 2^n - 1 after n calls. From posX 2176 with width 384, screenX + 384 first drops
                // below 0 on the 14th call (posX -14207, screenX -887). The off-screen check then
                // frees the slot on that call; after 13 calls, screenX is still -375.
                this.posX[slot] -= this.Param[slot];
                this.Param[slot] *= 2;
                break;
            }
        }

        /// <summary>
        /// Starts at x = 640 px, with y taken from SpawnArgs[0]. It has 10 hit points and is worth
        /// 100 points.
        /// </summary>
        private void SpawnMissile(int slot)
        {
            this.posX[slot] = 10240;
            this.posY[slot] = this.SpawnArgs[0];
            this.spriteKind[slot] = 12;
            this.HitWidth[slot] = 32;
            this.AnimFrame[slot] = 0;
            this.Timer[slot] = 10;
            this.scoreValue[slot] = 100;
            this.TemplateId[slot] = 512;
            this.activeSlot = slot;
        }

        private void UpdateMissile(int slot)
        {
            // Moves 4 px left per call. The frame toggles between 0 and 32 on even frameCounter2
            // values. A shot of (-128, 0) is recorded whenever frameCounter2 is a multiple of 8.
            this.posX[slot] -= 64;

            bool cond = (this.frameCounter2 & 1) != 0;

            if (!cond)
            {
                cond = this.AnimFrame[slot] >= 32;
                if (!cond)
                {
                    this.AnimFrame[slot] += 32;
                }
                else
                {
                    this.AnimFrame[slot] = 0;
                }
            }

            cond = (this.frameCounter2 & 7) != 0;

            if (!cond)
            {
                this.activeSlot = slot;
                this.ShotDeltaX = -128;
                this.ShotDeltaY = 0;
            }
        }

        /// <summary>
        /// Param takes SpawnArgs[1]. Its sign sets the direction of both the vertical leg and the
        /// animation, and its size scales both.
        /// </summary>
        private void SpawnCrosser(int slot)
        {
            this.posX[slot] = 10240;
            this.posY[slot] = this.SpawnArgs[0];
            this.spriteKind[slot] = 15;
            this.HitWidth[slot] = 32;
            this.AnimFrame[slot] = 0;
            this.Timer[slot] = 10;
            this.scoreValue[slot] = 100;
            this.state[slot] = 0;
            this.Param[slot] = this.SpawnArgs[1];
            this.TemplateId[slot] = 768;
            this.activeSlot = slot;
        }

        private void UpdateCrosser(int slot)
        {
            bool cond;
            int animMask = 1;

            switch (this.state[slot])
            {
            case 0:
                // State 0 flies left at 5 px per call until posX is 0 or less.
                this.posX[slot] -= 80;

                cond = this.posX[slot] > 0;

                if (!cond)
                {
                    this.state[slot] = 1;
                }

                break;
            case 1:
                // Moves vertically by Param times 80 per call. Going up, it stops at or above posY
                // 1024 (64 px); going down, at or below posY 3584 (224 px). With Param 0 it stays
                // in this state without moving, unless posY is already 3584 or more.
                this.posY[slot] += this.Param[slot] * 5 * 16;

                cond = this.Param[slot] >= 0;

                if (!cond)
                {
                    cond = this.posY[slot] > 1024;

                    if (!cond)
                    {
                        this.state[slot] = 2;
                    }
                }
                else
                {
                    cond = this.posY[slot] < 3584;

                    if (!cond)
                    {
                        this.state[slot] = 2;
                    }
                }

                break;
            case 2:
                // During the return leg the animation mask is 0, so the crosser animates every frame
                // instead of every other frame.
                animMask = 0;
                // Returns right at 10 px per call. Once posX reaches 3840 (240 px), it calls
                // AimAtTarget whenever frameCounter2 is a multiple of 4.
                this.posX[slot] += 160;

                cond = (this.frameCounter2 & 3) != 0;

                if (!cond)
                {
                    cond = this.posX[slot] < 3840;

                    if (!cond)
                    {
                        this.AimAtTarget(0, slot);
                    }
                }

                break;
            }

            cond = (this.frameCounter2 & animMask) != 0;

            if (!cond)
            {
                // Steps the frame by Param * 32 and wraps it within 0 to 160. With Param 1 it runs
                // 0, 32, ..., 160, 0. With Param -1 it runs 0, 160, 128, and so on, because going
                // below 0 jumps to 160.
                this.AnimFrame[slot] += this.Param[slot] * 32;

                cond = this.AnimFrame[slot] >= 0;

                if (!cond)
                {
                    this.AnimFrame[slot] = 160;
                }
                else
                {
                    cond = this.AnimFrame[slot] <= 160;

                    if (!cond)
                    {
                        this.AnimFrame[slot] = 0;
                    }
                }
            }
        }

        /// <summary>
        /// The sign of SpawnArgs[1] picks the entry edge. A negative value starts it at y = 320 px;
        /// any other value starts it at y = -32 px. The same value becomes the vertical speed in
        /// state. x is SpawnArgs[0], and UpdateRoller never changes it.
        /// </summary>
        private void SpawnRoller(int slot)
        {
            int startY;

            if (this.SpawnArgs[1] < 0)
            {
                startY = 5120;
            }
            else
            {
                startY = -512;
            }

            this.posX[slot] = this.SpawnArgs[0];
            this.posY[slot] = startY;
            this.spriteKind[slot] = 13;
            this.HitWidth[slot] = 40;
            this.AnimFrame[slot] = 0;
            this.Timer[slot] = 10;
            this.scoreValue[slot] = 100;
            this.state[slot] = this.SpawnArgs[1];
            this.TemplateId[slot] = 1024;
            this.activeSlot = slot;
        }

        private void UpdateRoller(int slot)
        {
            // Moves by state, then eases state toward the range -64 to 64 by 16 per call. A start
            // of -192 moves 192, then 176, and so on, settling at -64 after 8 calls. A value
            // already inside the range is left as is.
            this.posY[slot] += this.state[slot];

            bool cond = this.state[slot] >= -64;

            if (!cond)
            {
                this.state[slot] += 16;
            }
            else
            {
                cond = this.state[slot] <= 64;
                if (!cond)
                {
                    this.state[slot] -= 16;
                }
            }

            cond = (this.frameCounter2 & 1) != 0;

            if (!cond)
            {
                // The frame toggles between 0 and 40, a step equal to its HitWidth, on even
                // frameCounter2 values.
                cond = this.AnimFrame[slot] >= 40;
                if (!cond)
                {
                    this.AnimFrame[slot] += 40;
                }
                else
                {
                    this.AnimFrame[slot] = 0;
                }
            }

            cond = (this.frameCounter2 & 7) != 0;

            if (!cond)
            {
                // A shot of (-128, 0) is recorded on multiples of 8, but only while posY is within
                // 1024 to 3584 (64 to 224 px).
                cond = this.posY[slot] < 1024 || this.posY[slot] > 3584;

                if (!cond)
                {
                    this.activeSlot = slot;
                    this.ShotDeltaX = -128;
                    this.ShotDeltaY = 0;
                }
            }
        }

        /// <summary>
        /// Timer 99999 keeps the damage block in UpdateWorld from touching it; UpdateSpinner reacts
        /// to TargetIndex itself. Param 192 is its starting leftward speed.
        /// </summary>
        private void SpawnSpinner(int slot)
        {
            this.posX[slot] = 10240;
            this.posY[slot] = this.SpawnArgs[0];
            this.spriteKind[slot] = 20;
            this.HitWidth[slot] = 32;
            this.AnimFrame[slot] = this.RandomRange(0, 5) * 32;
            this.Timer[slot] = 99999;
            this.scoreValue[slot] = 200;
            this.state[slot] = 0;
            this.Param[slot] = 192;
            this.TemplateId[slot] = 1280;
            this.activeSlot = slot;
        }

        private void UpdateSpinner(int slot)
        {
            bool cond;
            int angle;

            switch (this.state[slot])
            {
            case 0:
                // Moves left by Param, which drops by 4 per call. Param runs 192, 188, ..., 32: 41
                // moves totalling 4592, about 287 px. It therefore stops near x = 353 px, then
                // enters state 1 with Param reset to 0.
                this.posX[slot] -= this.Param[slot];

                cond = this.Param[slot] <= 32;

                if (!cond)
                {
                    this.Param[slot] -= 4;
                }
                else
                {
                    this.state[slot] = 1;
                    this.Param[slot] = 0;
                }

                cond = this.AnimFrame[slot] >= 160;

                if (!cond)
                {
                    this.AnimFrame[slot] += 32;
                }
                else
                {
                    this.AnimFrame[slot] = 0;
                }

                break;
            case 1:
                // Drifts left 2 px per call.
                this.posX[slot] -= 32;

                cond = (this.frameCounter2 & 15) != 0;

                if (!cond)
                {
                    // On each multiple of 16 of frameCounter2, Param grows 0, 1, 3, 7 and then
                    // stays at 7. The frame advances only when frameCounter2 & Param is 0. The
                    // spin therefore slows from every call to every 2nd, 4th and then 8th value.
                    this.Param[slot] <<= 1;
                    this.Param[slot] |= 1;
                    this.Param[slot] &= 7;
                }

                cond = (this.frameCounter2 & this.Param[slot]) != 0;

                if (!cond)
                {
                    cond = this.AnimFrame[slot] >= 160;

                    if (!cond)
                    {
                        this.AnimFrame[slot] += 32;
                    }
                    else
                    {
                        this.AnimFrame[slot] = 0;
                    }
                }

                // Any TargetIndex other than -1 destroys it here. Score is added directly, the
                // sprite becomes 51, and Timer -1 keeps the damage block away. State 2 then starts
                // with Param 0.
                cond = this.TargetIndex[slot] == -1;

                if (!cond)
                {
                    this.PlaySoundEffect(17, 17);
                    this.AddScore(this.scoreValue[slot]);
                    this.spriteKind[slot] = 51;
                    this.AnimFrame[slot] = 0;
                    this.Timer[slot] = -1;
                    this.state[slot] = 2;
                    this.Param[slot] = 0;
                }

                break;
            case 2:
                // Fires one shot per call for five calls. Param 1 to 5 gives angles of 210, 195,
                // 180, 165 and 150 degrees, each with magnitude 8 * 16 = 128, so the 180-degree
                // shot is (-128, 0). The int cast truncates toward zero.
                this.AnimFrame[slot] = this.RandomRange(0, 3) * 32;

                cond = this.Param[slot] >= 5;

                if (!cond)
                {
                    this.Param[slot]++;
                    angle = 225 - this.Param[slot] * 15;

                    this.activeSlot = slot;
                    this.ShotDeltaX = (int)(Math.Cos(angle * Math.PI / 180.0) * 8.0 * 16.0);
                    this.ShotDeltaY = (int)(Math.Sin(angle * Math.PI / 180.0) * 8.0 * 16.0);
                }
                else
                {
                    // Puts the object at x = 6249 px after the divide by 16. The off-screen check
                    // in UpdateWorld removes it on this same call whenever that is past
                    // WindowWidth.
                    this.posX[slot] = 99999;
                }

                break;
            }
        }

        /// <summary>
        /// Does not set activeSlot. SpawnDelay takes SpawnArgs[0], so the script loop waits that
        /// many calls before its next object or row. Each spawn then lowers SpawnArgs[0] by 1, down
        /// to 6. With SpawnArgs[0] = 10, six bombers in a row are spaced 10, 9, 8, 7 and 6 calls
        /// apart, and the next row waits 6 more. The lowered value stays in SpawnArgs until command
        /// 4 writes it again.
        /// </summary>
        private void SpawnBomber(int slot)
        {
            this.posX[slot] = 10240;
            this.posY[slot] = 2304;
            this.spriteKind[slot] = 17;
            this.HitWidth[slot] = 32;
            this.AnimFrame[slot] = 0;
            this.Timer[slot] = 10;
            this.scoreValue[slot] = 100;
            this.state[slot] = 64;
            this.TemplateId[slot] = 1536;
            this.SpawnDelay = this.SpawnArgs[0];

            if (this.SpawnArgs[0] > 6)
            {
                this.SpawnArgs[0]--;
            }
        }

        private void UpdateBomber(int slot)
        {
            // Moves left by state, which rises by 4 per call from 64 to a cap of 256 (48 calls).
            // That is 4 px per call at first and 16 px at the cap.
            this.posX[slot] -= this.state[slot];

            bool cond = this.state[slot] >= 256;

            if (!cond)
            {
                this.state[slot] += 4;
            }

            cond = (this.frameCounter2 & 1) != 0;

            if (!cond)
            {
                cond = this.AnimFrame[slot] >= 32;
                if (!cond)
                {
                    this.AnimFrame[slot] += 32;
                }
                else
                {
                    this.AnimFrame[slot] = 0;
                }
            }
        }

        /// <summary>
        /// Starts with Timer 99999, so it cannot be damaged during its approach. state -192 is its
        /// horizontal speed, and it is worth 500 points.
        /// </summary>
        private void SpawnChaser(int slot)
        {
            this.posX[slot] = 10240;
            this.posY[slot] = this.SpawnArgs[0];
            this.spriteKind[slot] = 18;
            this.HitWidth[slot] = 40;
            this.AnimFrame[slot] = 0;
            this.Timer[slot] = 99999;
            this.scoreValue[slot] = 500;
            this.state[slot] = -192;
            this.TemplateId[slot] = 1792;
            this.activeSlot = slot;
        }

        private void UpdateChaser(int slot)
        {
            // Moves by state, which rises by 8 per call to a cap of 192. It travels left 192, 184,
            // ..., 8, which is 2400 in all (150 px). It then stops, heads right and speeds up.
            this.posX[slot] += this.state[slot];

            bool cond = this.state[slot] >= 192;

            if (!cond)
            {
                this.state[slot] += 8;
            }

            cond = this.state[slot] < 0;

            if (!cond)
            {
                // On the first call with state not below 0, Timer drops from 99999 to 10. The
                // chaser can be damaged only once it has turned.
                cond = this.Timer[slot] != 99999;

                if (!cond)
                {
                    this.Timer[slot] = 10;
                }

                cond = (this.frameCounter2 & 1) != 0;

                if (!cond)
                {
                    // On even frameCounter2 values, frames go 40, 80, 120, 160 and then alternate
                    // between 120 and 160. AimAtTarget is called each time the frame becomes 120.
                    cond = this.AnimFrame[slot] >= 160;

                    if (!cond)
                    {
                        this.AnimFrame[slot] += 40;
                    }
                    else
                    {
                        this.AnimFrame[slot] = 120;
                    }

                    cond = this.AnimFrame[slot] != 120;

                    if (!cond)
                    {
                        this.AimAtTarget(0, slot);
                    }
                }
            }
        }

        /// <summary>
        /// Param takes SpawnArgs[1], which sets the direction the vertical speed first swings. A
        /// value of 0 leaves state at 0, so the gunner flies straight.
        /// </summary>
        private void SpawnGunner(int slot)
        {
            this.posX[slot] = 10240;
            this.posY[slot] = this.SpawnArgs[0];
            this.spriteKind[slot] = 14;
            this.HitWidth[slot] = 32;
            this.AnimFrame[slot] = 0;
            this.Timer[slot] = 10;
            this.scoreValue[slot] = 100;
            this.state[slot] = 0;
            this.Param[slot] = this.SpawnArgs[1];
            this.TemplateId[slot] = 2048;
            this.activeSlot = slot;
        }

        private void UpdateGunner(int slot)
        {
            this.posX[slot] -= 96;
            // Moves left 6 px per call while the vertical speed in state changes by Param * 16.
            // Param flips to 1 at -128 or below and to -1 at 128 or above. The speed therefore
            // swings between about -128 and 128, and the path weaves.
            this.posY[slot] += this.state[slot];
            this.state[slot] += this.Param[slot] * 16;

            bool cond = this.state[slot] > -128;

            if (!cond)
            {
                this.Param[slot] = 1;
            }
            else
            {
                cond = this.state[slot] < 128;
                if (!cond)
                {
                    this.Param[slot] = -1;
                }
            }

            // The frame runs 0 to 224 in steps of 32, one step per call. Wrapping back to 0
            // records a shot of (-128, 0): the first on the 8th call, then one every 8 calls.
            cond = this.AnimFrame[slot] >= 224;

            if (!cond)
            {
                this.AnimFrame[slot] += 32;
            }
            else
            {
                this.AnimFrame[slot] = 0;
                this.activeSlot = slot;
                this.ShotDeltaX = -128;
                this.ShotDeltaY = 0;
            }
        }

        /// <summary>
        /// SpawnArgs[1] sets both the frame (SpawnArgs[1] * 32) and toughness. A value of 0 gives
        /// Timer 99999, which the damage block never touches, and no points. Any other value gives
        /// 20 hit points and 100 points.
        /// </summary>
        private void SpawnTurret(int slot)
        {
            int hitPoints;
            int points;

            if (this.SpawnArgs[1] == 0)
            {
                hitPoints = 99999;
                points = 0;
            }
            else
            {
                hitPoints = 20;
                points = 100;
            }

            this.posX[slot] = 10240;
            this.posY[slot] = this.SpawnArgs[0];
            this.spriteKind[slot] = 21;
            this.HitWidth[slot] = 32;
            this.AnimFrame[slot] = this.SpawnArgs[1] * 32;
            this.Timer[slot] = hitPoints;
            this.scoreValue[slot] = points;
            this.TemplateId[slot] = 2304;
            this.activeSlot = slot;
        }

        private void UpdateTurret(int slot)
        {
            this.posX[slot] -= 32;
            // Vertical speed is read from SpawnArgs[3] on every call, so a later command 4 to that
            // index changes turrets already on screen. posY wraps between -512 and 5120 (-32 to
            // 320 px), jumping to the opposite bound once past one.
            this.posY[slot] += this.SpawnArgs[3];

            bool cond = this.posY[slot] >= -512;

            if (!cond)
            {
                this.posY[slot] = 5120;
            }
            else
            {
                cond = this.posY[slot] <= 5120;
                if (!cond)
                {
                    this.posY[slot] = -512;
                }
            }

            cond = (this.frameCounter2 & 15) != 0;

            // On each multiple of 16 of frameCounter2 a shot is recorded, by default with the
            // turret's own per-call step (-32, SpawnArgs[3]). The frame then replaces one
            // component. Frame 32 sets x to -128, 64 sets y to -128, 96 sets y to 128, and 128
            // sets x to 128. The two y cases keep -32 as x.
            if (!cond)
            {
                this.activeSlot = slot;
                this.ShotDeltaX = -32;
                this.ShotDeltaY = this.SpawnArgs[3];

                switch (this.AnimFrame[slot])
                {
                case 32:
                    this.ShotDeltaX = -128;
                    break;
                case 64:
                    this.ShotDeltaY = -128;
                    break;
                case 96:
                    this.ShotDeltaY = 128;
                    break;
                case 128:
                    this.ShotDeltaX = 128;
                    break;
                }
            }
        }

        /// <summary>
        /// Enters at x = -32 px, moving right at 160 per call. Param (SpawnArgs[1]) sets which way
        /// it curves vertically.
        /// </summary>
        private void SpawnFighter(int slot)
        {
            this.posX[slot] = -512;
            this.posY[slot] = this.SpawnArgs[0];
            this.spriteKind[slot] = 16;
            this.HitWidth[slot] = 32;
            this.AnimFrame[slot] = 256;
            this.Timer[slot] = 10;
            this.scoreValue[slot] = 100;
            this.state[slot] = 160;
            this.Param[slot] = this.SpawnArgs[1];
            this.TemplateId[slot] = 4096;
            this.activeSlot = slot;
        }

        private void UpdateFighter(int slot)
        {
            int frame;

            // Picks a frame from the horizontal speed: 112 or more gives 256, 48 to 111 gives 320,
            // and -32 to 47 gives 384. From -96 to -33 it gives 448, and below -96 it gives 0.
            bool cond = this.state[slot] < 112;

            if (!cond)
            {
                frame = 256;
            }
            else
            {
                cond = this.state[slot] < 48;
                if (!cond)
                {
                    frame = 320;
                }
                else
                {
                    cond = this.state[slot] < -32;
                    if (!cond)
                    {
                        frame = 384;
                    }
                    else
                    {
                        cond = this.state[slot] < -96;
                        if (!cond)
                        {
                            frame = 448;
                        }
                        else
                        {
                            frame = 0;
                        }
                    }
                }
            }

            // For a negative Param, non-zero frames are mirrored around 256: 320 becomes 192, 384
            // becomes 128 and 448 becomes 64.
            cond = this.Param[slot] >= 0;

            if (!cond)
            {
                cond = frame <= 0;
                if (!cond)
                {
                    frame = 512 - frame;
                }
            }

            // Adds 32 on the two of every four frameCounter2 values whose low two bits are 0 or 1.
            cond = (this.frameCounter2 & 3) > 1;

            if (!cond)
            {
                frame += 32;
            }

            this.posX[slot] += this.state[slot];
            // Vertical speed grows as horizontal speed falls. At a state of 160 it is 0, and at 0
            // it is 160 times Param, so the fighter curves into a U-turn.
            this.posY[slot] += (160 - Math.Abs(this.state[slot])) * this.Param[slot];
            this.AnimFrame[slot] = frame;

            // From x = 320 px onward, the horizontal speed falls by 8 per call, turning the
            // fighter back. The decrease stops once it is left of 320 px again, and the speed then
            // keeps its last value.
            cond = this.posX[slot] < 5120;

            if (!cond)
            {
                this.state[slot] -= 8;
            }

            cond = (this.frameCounter2 & 3) != 0;

            if (!cond)
            {
                // AimAtTarget runs on multiples of 4 of frameCounter2, and only while posX is 6400
                // (400 px) or more.
                cond = this.posX[slot] < 6400;

                if (!cond)
                {
                    this.AimAtTarget(0, slot);
                }
            }
        }

        /// <summary>
        /// Timer 50 takes five 10-point hits. state stores SpawnArgs[0] as an index into AnchorY.
        /// The 2304 set here is replaced on the first update.
        /// </summary>
        private void SpawnCapsule(int slot)
        {
            this.posX[slot] = 10240;
            this.posY[slot] = 2304;
            this.spriteKind[slot] = 19;
            this.HitWidth[slot] = 32;
            this.AnimFrame[slot] = 0;
            this.Timer[slot] = 50;
            this.scoreValue[slot] = 100;
            this.state[slot] = this.SpawnArgs[0];
            this.TemplateId[slot] = 4352;
            this.activeSlot = slot;
        }

        private void UpdateCapsule(int slot)
        {
            bool cond;

            this.posX[slot] -= 64;
            // y is not moved by a speed but copied from AnchorY on every call. The capsule follows
            // whatever that entry holds while moving 4 px left per call.
            this.posY[slot] = this.AnchorY[this.state[slot]];

            cond = (this.frameCounter2 & 1) != 0;

            if (!cond)
            {
                this.AnimFrame[slot] = this.RandomRange(0, 1) * 32;
            }

            cond = (this.frameCounter2 & 7) != 0;

            if (!cond)
            {
                // On multiples of 8 of frameCounter2, and while posX is 6400 (400 px) or more, it
                // calls AimAtTarget. When optionSpread is 0, ShotDeltaY is set to 0 after that
                // call.
                cond = this.posX[slot] < 6400;

                if (!cond)
                {
                    this.AimAtTarget(0, slot);
                    cond = this.optionSpread != 0;

                    if (!cond)
                    {
                        this.ShotDeltaY = 0;
                    }
                }
            }
        }

        /// <summary>
        /// HitWidth is 64. Timer -1 and scoreValue 0 keep it out of the damage block and give no
        /// points. state takes SpawnArgs[1], and no slot is stored in activeSlot.
        /// </summary>
        private void SpawnDrainer(int slot)
        {
            this.posX[slot] = 10240;
            this.posY[slot] = this.SpawnArgs[0];
            this.spriteKind[slot] = 22;
            this.HitWidth[slot] = 64;
            this.AnimFrame[slot] = 0;
            this.Timer[slot] = -1;
            this.scoreValue[slot] = 0;
            this.state[slot] = this.SpawnArgs[1];
            this.TemplateId[slot] = 4608;
        }
    }
}
