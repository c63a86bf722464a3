namespace Arcade {
    using System.Windows.Forms;

    public partial class GameForm : Form {
        private void DetectHits() {
            int pickupMode, margin, boxX, boxY, boxWidth, boxHeight, itemX, itemY, itemWidth, itemHeight;
            int i;

            for (i = 0; i < 64; i++) {
                HitBy[i] = -1;
            }

            for (int anchor = 0; anchor < 16; anchor++) {
                AnchorHit[anchor] = -1;
                if (ImageIndex[anchor] < 4 || ImageIndex[anchor] > 8) {
                    continue;
                }

                pickupMode = hitTable[anchor, 0];
                margin = hitTable[anchor, 1];
                // Positions are stored at sixteen times pixel scale; dividing brings them to
                // pixels.
                boxX = AnchorX[anchor] / 16;
                boxY = AnchorY[anchor] / 16;
                boxWidth = ImageWidth[anchor];
                boxHeight = sprites[ImageIndex[anchor]].Height;

                for (i = 0; i < 64; i++) {
                    if (spriteKind[i] == -1) { continue; }
                    if (Health[i] == -1) { continue; }
                    // Mode 1 takes only items whose Health is 0, mode 2 only those with a positive
                    // Health.
                    if (pickupMode == 1 && Health[i] > 0) { continue; }
                    if (pickupMode == 2 && Health[i] == 0) { continue; }

                    itemX = posX[i] / 16;
                    itemY = posY[i] / 16;
                    itemWidth = HitWidth[i];
                    itemHeight = sprites[spriteKind[i]].Height;

                    // Rectangles overlap only when each box edge, pulled in by the margin, lies
                    // strictly past the opposite item edge, so touching edges never count.
                    // Example: a box at x 10, width 20, margin 3 spans 13..27 and misses an item
                    // ending at 13.
                    if (boxX + boxWidth - margin > itemX && boxX + margin < itemX + itemWidth && boxY + boxHeight - margin > itemY && boxY + margin < itemY + itemHeight) {
                        // A later overlapping item replaces the earlier one, so each anchor keeps
                        // only its highest-index match.
                        AnchorHit[anchor] = i;
                        HitBy[i] = anchor;
                    }
                }
            }
        }

        private void AddScore(int points) {
            score = score + points;
            // Clamps to the eight-digit display limit.
            if (score > 99999999) {
                score = 99999999;
            }
        }
    }
}
