/*
 * Creates game entities in the core Entitas pool by giving each one a prefab name, flag components
 * and a transform. Pieces from level data are first mirrored according to a mode, then shifted
 * down by the number of loaded levels and coloured from a palette that blends across levels.
 * Pieces restored from a save keep their stored position, scale and colour. Pieces with id 0 get a
 * shrunken body and a stroke transform that scales back to the full size, and every piece gets a
 * lighter stroke colour.
 */
using UnityEngine;
using Entitas;

public static class ObjectCreator
{
    /// <summary>
    /// New and restored targets get the same prefab and flags; only the source of the transform
    /// differs.
    /// </summary>
    public static void CreateTarget(CustomVector3 pos, CustomVector3 scale, CustomVector3 eulerAngles)
    {
        Entity entity = Pools.core.CreateEntity();
        entity.AddPrefab("target0");
        entity.IsTarget(true);
        entity.IsGravity(true);
        entity.IsLoseable(true);
        entity.AddTransform(pos, scale, eulerAngles);

        entity.IsSkin(true);
    }

    public static void CreateTargetFromSaved(PieceData pieceData)
    {
        Entity entity = Pools.core.CreateEntity();
        entity.AddPrefab("target0");
        entity.IsTarget(true);
        entity.IsGravity(true);
        entity.IsLoseable(true);
        entity.AddTransform(pieceData.position, pieceData.scale, pieceData.eulerAngles);

        entity.IsSkin(true);
    }

    public static void CreatePiece(PieceData pieceData, int mode, int numberOfLoadedLevels)
    {
        ManipulateTransform(pieceData, mode);

        Entity entity = Pools.core.CreateEntity();
        entity.AddPrefab("piece" + pieceData.pieceID);
        entity.IsGravity(true);
        entity.IsClickable(true);

        SetTransform(entity, pieceData, numberOfLoadedLevels);
        SetColor(entity, pieceData, numberOfLoadedLevels);
    }

    public static void CreatePieceFromSaved(PieceData pieceData)
    {
        Entity entity = Pools.core.CreateEntity();
        entity.AddPrefab("piece" + pieceData.pieceID);
        entity.IsGravity(true);
        entity.IsClickable(true);

        entity.AddTransform(pieceData.position, pieceData.scale, pieceData.eulerAngles);

        #region strokeTransform
        if (pieceData.pieceID == 0)
        {
            // The stored scale of piece 0 is rounded before the stroke ratio is computed. With a
            // stroke value of 0.1, a stored x of 1.9 rounds to 2, shrinks to 1.9 and gives a
            // stroke scale of 2 / 1.9, about 1.05.
            CustomVector3 roundScale = new CustomVector3(Mathf.Round(pieceData.scale.x), Mathf.Round(pieceData.scale.y), 1);

            CustomVector3 strokeScale = new CustomVector3(
                                            roundScale.x > 0 ? roundScale.x-GameConfig.PIECE_STROKE_VALUE : roundScale.x+GameConfig.PIECE_STROKE_VALUE,
                                            roundScale.y > 0 ? roundScale.y-GameConfig.PIECE_STROKE_VALUE : roundScale.y+GameConfig.PIECE_STROKE_VALUE,
                                             0
                            );

            CustomVector3 p = new CustomVector3(
                                roundScale.x / strokeScale.x,
                                roundScale.y / strokeScale.y,
                                1);
            entity.AddStrokeTransform(CustomVector3.Zero, p, CustomVector3.Zero);

        }
        else
        {
            entity.AddStrokeTransform(CustomVector3.Zero, CustomVector3.One, CustomVector3.Zero);
        }
        #endregion

        entity.AddColor(pieceData.color);
        HSBColor tcolor = HSBColor.FromColor(pieceData.color.ToColor());
        // The stroke keeps the hue, loses 0.1 saturation and gains 0.3 brightness, which gives a
        // lighter outline.
        HSBColor bggHSB = new HSBColor(tcolor.h, tcolor.s - 0.1f, tcolor.b + 0.3f);
        Color bggColor = HSBColor.ToColor(bggHSB);
        entity.AddStrokeColor(new CustomVector3(bggColor));
    }

    public static void CreateStar(CustomVector3 pos)
    {
        Entity entity = Pools.core.CreateEntity();
        entity.AddPrefab("ruler");
        entity.AddTransform(pos, CustomVector3.One, CustomVector3.Zero);
        // The ruler value is the distance below START_POINT truncated to an int, so a difference
        // of 12.7 gives 12.
        entity.AddStarRuler((int)(GameConfig.START_POINT - pos.y));
    }

    public static void CreateChallengeStar(CustomVector3 pos, bool enabled, int count)
    {
        Entity entity = Pools.core.CreateEntity();
        entity.AddPrefab("challengeRuler");
        entity.AddTransform(pos, CustomVector3.One, CustomVector3.Zero);
        // Same distance rule as the endless ruler, plus the enabled flag and count given by the
        // caller.
        entity.AddChallengeStarRuler((int)(GameConfig.START_POINT - pos.y), enabled, count);
    }

    public static void CreateGround(CustomVector3 pos)
    {
        Entity entity = Pools.core.CreateEntity();
        entity.AddPrefab("ground");
        entity.AddTransform(pos, CustomVector3.One, CustomVector3.Zero);
        // The view is read right after the transform is added, so it must already be assigned by
        // then. The ground starts untriggered.
        entity.view.gameObject.GetComponent<Ground>().SetTriggered(false);
    }

    public static void CreateCamera(CustomVector3 pos)
    {
        Entity entity = Pools.core.CreateEntity();
        // The camera entity wraps the scene's main camera instead of a prefab and is given a
        // target position.
        entity.AddView(Camera.main.gameObject);
        entity.AddTargetCamera(pos);
    }

    static void SetColor(Entity entity, PieceData pieceData, int numberOfLoadedLevels)
    {
        // Two loaded levels span one palette step. The index is levels / 2 wrapped to the palette
        // length, and the factor ((4 - y) + 4 * (levels % 2)) / 8 blends toward the next entry.
        // With 3 loaded levels, a piece at y 0 blends entries 1 and 2 by (4 + 4) / 8 = 1, giving
        // entry 2 in full.
        Color color = GameConfig.Colors[(numberOfLoadedLevels / 2) % GameConfig.Colors.Length] +
            (GameConfig.Colors[((numberOfLoadedLevels / 2) + 1) % GameConfig.Colors.Length] - GameConfig.Colors[(numberOfLoadedLevels / 2) % GameConfig.Colors.Length]) * ((4 - pieceData.position.y) + (4 * (numberOfLoadedLevels % 2))) / 8f;

        // A random sign shifts every channel by plus or minus x * 10 / 255, so x 2 gives about
        // 0.078. The channels are then clamped to 0 to 0.9.
        float rnd = UnityEngine.Random.Range(0, 2) == 0 ? (pieceData.position.x * 10f) / 255f : (-pieceData.position.x * 10f) / 255f;

        float limit = 0.9f;
        Color nColor = new Color(Mathf.Clamp(color.r + rnd, 0, limit), Mathf.Clamp(color.g + rnd, 0, limit), Mathf.Clamp(color.b + rnd, 0, limit));
        HSBColor tcolor = HSBColor.FromColor(nColor);
        HSBColor bggHSB = new HSBColor(tcolor.h, tcolor.s - 0.1f, tcolor.b + 0.3f);
        Color bggColor = HSBColor.ToColor(bggHSB);
        entity.AddColor(new CustomVector3(nColor));
        entity.AddStrokeColor(new CustomVector3(bggColor));
    }

    static void SetTransform(Entity entity, PieceData pieceData, int numberOfLoadedLevels)
    {
        // Each loaded level sits LEVEL_HEIGHT lower than the one before, so with 2 loaded levels
        // the piece moves down by 2 * LEVEL_HEIGHT.
        CustomVector3 newPos = pieceData.position - new CustomVector3(0, numberOfLoadedLevels * GameConfig.LEVEL_HEIGHT, 0);
        CustomVector3 scale = pieceData.scale;
        if (pieceData.pieceID == 0)
        {
            // Piece 0 is shrunk by PIECE_STROKE_VALUE toward zero, keeping its sign, and z becomes
            // 0. The stroke scales by original / shrunken to show the original size: x 2 with a
            // stroke value of 0.1 gives 1.9 and a stroke x of about 1.05. The shrunken scale is
            // written back into pieceData.
            pieceData.scale = new CustomVector3(scale.x > 0 ? scale.x-GameConfig.PIECE_STROKE_VALUE : scale.x+GameConfig.PIECE_STROKE_VALUE,
                                                scale.y > 0 ? scale.y-GameConfig.PIECE_STROKE_VALUE : scale.y+GameConfig.PIECE_STROKE_VALUE, 0);
            CustomVector3 newScale = pieceData.scale;
            CustomVector3 strokeScale = new CustomVector3(scale.x / newScale.x, scale.y / newScale.y, 1);
            entity.AddTransform(newPos, newScale, pieceData.eulerAngles);
            entity.AddStrokeTransform(CustomVector3.Zero, strokeScale, CustomVector3.Zero);
        }
        else
        {
            entity.AddTransform(newPos, scale, pieceData.eulerAngles);
        }
    }

    static void ManipulateTransform(PieceData pieceData, int mode)
    {
        // Mode 1 negates x, mode 2 maps y to LEVEL_HEIGHT - y, and mode 3 does both. Any other
        // mode leaves the data as it is.
        if (mode == 1)
        {
            pieceData = MirrorPieceXaxis(pieceData);
        }

        else if (mode == 2)
        {
            pieceData = MirrorPieceYaxis(pieceData);
        }

        else if (mode == 3)
        {
            pieceData = MirrorPieceXYaxis(pieceData);
        }
    }

    static PieceData MirrorPieceXaxis(PieceData pd)
    {
        pd.position = new CustomVector3(-pd.position.x, pd.position.y, pd.position.z);

        // The rounded z rotation divided by 90 picks which local axis to flip. 0 or 180 degrees
        // give an even quotient and flip scale x; 90 gives 1 and flips scale y, since a quarter
        // turn swaps which local axis lies horizontally. Angles that are not multiples of 90 match
        // neither branch and keep their scale.
        if (Mathf.Round(pd.eulerAngles.z) / 90 % 2 == 0)
        {
            pd.scale = new CustomVector3(-pd.scale.x, pd.scale.y, pd.scale.z);
        }

        else if (Mathf.Round(pd.eulerAngles.z) / 90 % 2 == 1)
        {
            pd.scale = new CustomVector3(pd.scale.x, -pd.scale.y, pd.scale.z);
        }

        return pd;
    }

    static PieceData MirrorPieceYaxis(PieceData pd)
    {
        // Reflects y within the level, so y 1 in a level of height 8 becomes 7. The rotation test
        // is the reverse of the x mirror: scale y flips at 0 or 180 degrees and scale x at 90.
        pd.position = new CustomVector3(pd.position.x, GameConfig.LEVEL_HEIGHT - pd.position.y, pd.position.z);

        if (Mathf.Round(pd.eulerAngles.z) / 90 % 2 == 1)
        {
            pd.scale = new CustomVector3(-pd.scale.x, pd.scale.y, pd.scale.z);
        }

        else if (Mathf.Round(pd.eulerAngles.z) / 90 % 2 == 0)
        {
            pd.scale = new CustomVector3(pd.scale.x, -pd.scale.y, pd.scale.z);
        }

        return pd;
    }

    static PieceData MirrorPieceXYaxis(PieceData pd)
    {
        pd.position = new CustomVector3(-pd.position.x, GameConfig.LEVEL_HEIGHT - pd.position.y, pd.position.z);
        // Mirroring both axes negates both scale components whatever the rotation.
        pd.scale = new CustomVector3(-pd.scale.x, -pd.scale.y, pd.scale.z);

        return pd;
    }
}
