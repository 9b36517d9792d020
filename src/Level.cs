/*
 * Holds one playable level's settings: a seed, spawn positions, victory, spawn and AI flags, and
 * an ordered list of objectives that are stepped through at runtime. Init starts the first
 * objective and sets the radial menu locks. Update then runs the current objective each frame and,
 * when it reports complete, NextObjective moves to the next one or ends the game after the last. A
 * static constructor builds the single tutorial level once, before any Level member is first used.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;
using System.Linq;

namespace LSystemSpace
{
    public class Level
    {
        /// <summary>
        /// Built once by the static constructor and shared by every caller.
        /// </summary>
        public static Level TutorialLevel;

        /// <summary>
        /// Only stored here; nothing in this class reads it.
        /// </summary>
        public int seed;
        public List<Objective> objectiveList;
        public List<SpawnPosition> spawnPositions;
        public bool standardVictory;
        public bool standardSpawns;
        public bool smartAI;

        /// <summary>
        /// Position of currentObjective in objectiveList; Init resets it to 0.
        /// </summary>
        int objectiveIndex = 0;
        /// <summary>
        /// Stays null until Init finds at least one objective, and Update does nothing while it is
        /// null.
        /// </summary>
        Objective currentObjective = null;

        /// <summary>
        /// The lists are stored by reference, so later changes by the caller show up in this level.
        /// </summary>
        public Level(int seed, bool standardVictory, bool standardSpawns, bool smartAI, List<SpawnPosition> spawns, List<Objective> objectiveList)
        {
            this.standardVictory = standardVictory;
            this.standardSpawns = standardSpawns;
            this.spawnPositions = spawns;
            this.seed = seed;
            this.smartAI = smartAI;
            this.objectiveList = objectiveList;
        }

        /// <summary>
        /// Must be called before Update, since Update only acts once currentObjective is set here.
        /// </summary>
        public void Init()
        {
            objectiveIndex = 0;
            // A null or empty list means there are no objectives, so the menu is fully unlocked
            // instead.
            if (objectiveList != null && objectiveList.Count > 0)
            {
                currentObjective = objectiveList[objectiveIndex];
                currentObjective.Init();
                // All five menu entries are locked, and this runs after the first objective's
                // Init.
                RadialMenu.Instance.locked = new bool[] { true, true, true, true, true };
            }
            else
            {
                RadialMenu.Instance.locked = new bool[] { false, false, false, false, false };
            }
        }

        /// <summary>
        /// With the 12 tutorial objectives, completing index 11 meets 11 &gt;= 12 - 1 and ends the
        /// game because the tutorial's standardVictory is false. With standardVictory true, nothing
        /// happens here on the last objective.
        /// </summary>
        public void NextObjective()
        {
            // The index never moves past the last objective. That objective stays current and
            // complete, so Update keeps calling this method every frame, which only sets gameOver
            // again.
            if (objectiveIndex >= objectiveList.Count - 1)
            {
                // Ending the game is left to other code when standardVictory is true.
                if (!standardVictory)
                {
                    LSystemGame.instance.gameOver = true;
                }
            }
            else
            {
                objectiveIndex++;
                currentObjective = objectiveList[objectiveIndex];
                // Each objective is initialised only when it becomes current.
                currentObjective.Init();
            }
        }

        /// <summary>
        /// NextObjective is only reachable from here once Init has set an objective, so
        /// objectiveList is never null when it is called this way.
        /// </summary>
        public void Update(float deltaT)
        {
            if (currentObjective != null)
            {
                currentObjective.Update(deltaT);
                // The check comes right after the update, so an objective that completes this
                // frame hands over in the same frame.
                if (currentObjective.complete)
                {
                    NextObjective();
                }
            }
        }

        /// <summary>
        /// Runs once, before TutorialLevel or any other Level member is first touched.
        /// </summary>
        static Level()
        {
            int tutorialSeed = -456548250;
            // All three flags are false, so the tutorial ends the game itself through
            // NextObjective and uses only the spawns listed here.
            bool tutorialVictory = false, tutorialSpawns = false, tutorialAI = false;
            List<SpawnPosition> tutorialSpawnPositions = new List<SpawnPosition>();
            tutorialSpawnPositions.Add(new SpawnPosition(0, Entity.AVATAR, new Vector3(117, 130, 83), true));
            tutorialSpawnPositions.Add(new SpawnPosition(1, Entity.DEFENDER, new Vector3(1767, 308, 124), true));
            // Five energy nodes are added with identical arguments, all at the same position.
            tutorialSpawnPositions.Add(new SpawnPosition(1, Entity.ENERGY_NODE, new Vector3(1780, 316, 122), true));
            tutorialSpawnPositions.Add(new SpawnPosition(1, Entity.ENERGY_NODE, new Vector3(1780, 316, 122), true));
            tutorialSpawnPositions.Add(new SpawnPosition(1, Entity.ENERGY_NODE, new Vector3(1780, 316, 122), true));
            tutorialSpawnPositions.Add(new SpawnPosition(1, Entity.ENERGY_NODE, new Vector3(1780, 316, 122), true));
            tutorialSpawnPositions.Add(new SpawnPosition(1, Entity.ENERGY_NODE, new Vector3(1780, 316, 122), true));

            List<Objective> tutorialObjectives = new List<Objective>();
            // The final bool array has five elements, the same length as the RadialMenu lock array
            // set in Init.
            tutorialObjectives.Add(new Objective("Welcome", "This is one of the virtually infinite number of\nlevels that you can explore in Star-Twine.\n\nTake a look around.", "Move the mouse to look around.", 3f, true, false, Objective.ObjectiveID.None, new bool[] { true, true, true, true, true }));
            tutorialObjectives.Add(new Objective("Map", "The map allows you to see the entire structure\nof the level and get a better idea of what is\ngoing on at any given moment.", "Hold the right mouse button to view the map.\n", 8f,
                false, false, Objective.ObjectiveID.OpenMap));
            tutorialObjectives.Add(new Objective("Movement", "You can travel freely through space. As you\nmove, you will drift towards the threads that\nmake up the level.\n\nLet's go exploring.", "      Hold 'W' to go forward.\nFly to the red dot in the distance.", 6f,
                false, false, Objective.ObjectiveID.MoveToEnemy));
            tutorialObjectives.Add(new Objective("Enemies", "These structures belong to your enemy. Enemy\nstructures are red.\n\nYou should travel back to the other end of the\nlevel and start building structures of your own.", null, 0.3f,
                true, false, Objective.ObjectiveID.None));
            tutorialObjectives.Add(new Objective("Fast Travel", "You can boost your speed by tapping the space\nbar while going forward.\n\nThe faster you tap, the more quickly you will\naccelerate.", "Hold 'W' and tap the space bar to go fast.\n       Fly back to where you started.", 4f,
                false, false, Objective.ObjectiveID.MoveToBase));
            tutorialObjectives.Add(new Objective("Building", "You can build structures anywhere on the threads\nthat make up the level. Everything you build\ncosts energy.\n\nWhen you build something, it starts off weak\nand gains health gradually. You can tell\nhow much health something has by how bright\nit is.", "Hold the left mouse button to access the Build menu.\n                 Build an Energy Node.", 0.3f,
                 false, false, Objective.ObjectiveID.BuildAnEnergyNode, new bool[] { false, true, true, true, true }));
            tutorialObjectives.Add(new Objective("Energy Nodes", "Energy Nodes produce energy. The more you have,\nthe higher your energy income will be, up to a\nmaximum of 12.\n\nTo save time, you can click the left mouse button\nto build the same kind of structure you last built\ninstead of using the Build menu.", "Click the left mouse button to build more Energy Nodes.\n                Build 4 more Energy Nodes.", 1f,
                false, false, Objective.ObjectiveID.BuildEnergyNodes));
            tutorialObjectives.Add(new Objective("Defenders", "Defenders are used to stake out territory. When they\nreach full health, they become active, destroying\nany enemy structures that are nearby. This prevents\nthe enemy from building near your structures.", "Build a Defender to protect your Energy Nodes.", 1f,
                false, false, Objective.ObjectiveID.BuildDefender, new bool[] { false, true, true, false, true }));
            tutorialObjectives.Add(new Objective("Enemy Attack", "The enemy has built a Turret! You should protect\nyour energy nodes by building a Black Hole. Black\nHoles absorb the bullets fired by enemy turrets\n(or your own) if they are close enough.\n\nThe gravitational pull of a black hole increases\nwith its health. If 4 or more turrets are shooting\ninto a black hole, it will start to lose health.", "Build a Black Hole to absorb the enemy turret fire.", 5f,
                false, false, Objective.ObjectiveID.BuildBlackHole, new bool[] { false, true, true, true, false }));
            tutorialObjectives.Add(new Objective("Turrets", "Turrets fire at the closest enemy structure. They\nhave infinite range, but will destroy things more\nquickly if they are closer to them.\n\nBecause structures regenerate their health, at\nleast 2 turrets need to be shooting at something\nbefore it starts to lose health. A single turret\nwill keep a structure at its current health.", "Build Turrets to destroy the enemy Turret.\n Don't build too close to your Black Hole.", 2f,
                false, false, Objective.ObjectiveID.DestroyTurret, new bool[] { false, false, true, true, true }));
            tutorialObjectives.Add(new Objective("Missile Launchers", "Now that you have a lot of income and the enemy's\nstructures are all bunched together, it would be\na good idea to hit them with a missile.\n\nWhen a missile launcher reaches full health, it\nwill launch itself at the enemy. When it hits,\nit will destroy all enemy structures nearby.\n\nMissile launchers target the enemy structure\nthat was closest to them at the time they were\ncreated.", "     Build a Missile Launcher and destroy the enemy.\nContinue building Energy Nodes to increase your income.", 2f,
                false, false, Objective.ObjectiveID.DestroyEnemyBase, new bool[] { false, true, false, true, true }));
            tutorialObjectives.Add(new Objective("Victory!", "You have destroyed all of the enemy energy nodes\nand achieved victory! You should now be ready to\nface the enemy head on in skirmish matches.",
                 null, 2f, false, true, Objective.ObjectiveID.None));
            TutorialLevel = new Level(tutorialSeed, tutorialVictory, tutorialSpawns, tutorialAI, tutorialSpawnPositions, tutorialObjectives);
        }
    }
}
