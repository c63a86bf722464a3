/*
 * Pairs each of 16 anchors whose image index is 4 to 8 with overlapping items among 64 slots,
 * storing the match both ways in AnchorHit and TargetIndex; positions are divided by 16 before
 * comparing boxes. AddScore adds points with an upper cap.
 */
namespace Arcade {
    using System.Windows.Forms;

    public partial class GameForm : Form {
        private void DetectHits() {
            int pickupMode, margin, slotX, slotY, slotWidth, slotHeight, itemX, itemY, itemWidth, itemHeight;
            int i;

            // Cleared first so items no anchor touches read -1.
            for (i = 0; i < 64; i++) {
                TargetIndex[i] = -1;
            }

            for (int p = 0; p < 16; p++) {
                AnchorHit[p] = -1;
                if (ImageIndex[p] < 4 || ImageIndex[p] > 8) {
                    continue;
                }

                pickupMode = hitTable[p, 0];
                margin = hitTable[p, 1];
                slotX = AnchorX[p] / 16;
                slotY = AnchorY[p] / 16;
                slotWidth = ImageWidth[p];
                slotHeight = sprites[ImageIndex[p]].Height;

                for (i = 0; i < 64; i++) {
                    if (spriteKind[i] == -1) { continue; }
                    if (Timer[i] == -1) { continue; }
                    // Mode 1 accepts only items whose timer is zero, mode 2 only nonzero.
                    if (pickupMode == 1 && Timer[i] > 0) { continue; }
                    if (pickupMode == 2 && Timer[i] == 0) { continue; }

                    itemX = posX[i] / 16;
                    itemY = posY[i] / 16;
                    itemWidth = HitWidth[i];
                    itemHeight = sprites[spriteKind[i]].Height;

                    // Margin shrinks the anchor box inward: slotX 10, width 20, margin 2 spans 12
                    // to 28. Later matches overwrite earlier ones.
                    if (slotX + slotWidth - margin > itemX && slotX + margin < itemX + itemWidth && slotY + slotHeight - margin > itemY && slotY + margin < itemY + itemHeight) {
                        AnchorHit[p] = i;
                        TargetIndex[i] = p;
                    }
                }
            }
        }

        private void AddScore(int points) {
            score = score + points;
            // Capped at eight digits.
            if (score > 99999999) {
                score = 99999999;
            }
        }
    }
}
