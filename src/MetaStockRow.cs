/*
 * One price record: date, open, high, low, close, volume and open interest, with every numeric
 * field stored as double.
 */
using System;

namespace QualaTra.ValmeDex
{
    public struct MetaStockRow
    {
        public DateTime Day;
        public double Open;
        public double High;
        public double Low;
        public double Close;
        public double Volume;
        public double OpenInterest;

    }
}
