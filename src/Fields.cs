/*
 * Decodes a byte of flag bits into five field flags and reports an offset value of three plus one
 * for each flag that is set. The setters can change flags after construction, and the offset
 * follows them.
 */
using QualaTra.Structs;

namespace QualaTra.ValmeDex
{
    public class Fields
    {

        private bool timeField = false;
        private bool openInterest = false;
        private bool openPrice = false;
        private bool highField = false;
        private bool lowField = false;

        public Fields(byte field)
        {

            // Bit 128 sets the time flag, 64 open interest, 32 open price, 16 high and 8 low; the
            // three lowest bits are ignored. Example: 160 is 128 plus 32, so only time and open
            // price are set.
            if ((field & 128) == 128)
            {
                this.timeField = true;
            }

            else
            {
                this.timeField = false;
            }

            if ((field & 64) == 64)
            {
                this.openInterest = true;
            }

            else
            {
                this.openInterest = false;
            }

            if ((field & 32) == 32)
            {
                this.openPrice = true;
            }

            else
            {
                this.openPrice = false;
            }

            if ((field & 16) == 16)
            {
                this.highField = true;
            }

            else
            {
                this.highField = false;
            }

            if ((field & 8) == 8)
            {
                this.lowField = true;
            }

            else
            {
                this.lowField = false;
            }
        }

        public bool isTimeField()
        {
            return timeField;
        }

        public void setTimeField(bool timeField)
        {
            this.timeField = timeField;
        }

        public bool isOpenInterest()
        {
            return openInterest;
        }

        public void setOpenInterest(bool openInterest)
        {
            this.openInterest = openInterest;
        }

        public bool isOpenPrice()
        {
            return openPrice;
        }

        public void setOpenPrice(bool openPrice)
        {
            this.openPrice = openPrice;
        }

        public bool isHighField()
        {
            return highField;
        }

        public void setHighField(bool highField)
        {
            this.highField = highField;
        }

        public bool isLowField()
        {
            return lowField;
        }

        public void setLowField(bool lowField)
        {
            this.lowField = lowField;
        }

        internal int getOffsetValue()
        {
            // The result ranges from 3 with no flags set to 8 with all five. Example: the byte 160
            // above gives 3 + 1 + 1 = 5.
            int time = isTimeField() ? 1 : 0;
            int open = isOpenPrice() ? 1 : 0;
            int high = isHighField() ? 1 : 0;
            int low = isLowField() ? 1 : 0;
            int openI = isOpenInterest() ? 1 : 0;

            return 1 + 1 + 1 + time + open + high + low + openI;
        }
    }
}
