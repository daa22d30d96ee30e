/*
 * Keeps snapshots of six global channel arrays held in clsGlobal (analog, digital-in and
 * digital-out, each in a non-cached and a cached form) and copies them back on request. The sized
 * constructor allocates gen_number + 1 snapshot slots. copy_main and main_cfg_back always work on
 * slot 0, while copy_sub and copy_sub_back take any slot by index. A slot holds meaningful data
 * only after a copy has filled it. Every method returns 0 on success and -1 when any copy throws.
 */
using System;

namespace Calveria
{
    public class clsBackup
    {
        /// <summary>
        /// Holds one snapshot per slot. It stays null after the parameterless constructor, so every
        /// copy method then throws internally and returns -1.
        /// </summary>
        public cfg_back[] temp_cfg;
        public clsBackup() { }

        public clsBackup(byte gen_number)
        {
            // Allocates one slot more than gen_number, so gen_number 3 gives four slots with
            // indices 0 to 3. A byte parameter caps this at 256 slots.
            temp_cfg = new cfg_back[gen_number + 1];

            for (int i = 0; i < gen_number + 1; i++)
            {
                // Sizes each snapshot array to its channel maximum, so a later copy fails if a
                // global array is longer than that maximum.
                temp_cfg[i].temp_AI_NCA = new AnalogNonCached[clsGlobal.AI_CHANNEL_MAX];
                temp_cfg[i].temp_AI_CA = new AnalogCached[clsGlobal.AI_CHANNEL_MAX];
                temp_cfg[i].temp_DI_NCA = new DINonCached[clsGlobal.DI_CHANNEL_MAX];
                temp_cfg[i].temp_DI_CA = new DICached[clsGlobal.DI_CHANNEL_MAX];
                temp_cfg[i].temp_DO_NCA = new DONonCached[clsGlobal.DO_CHANNEL_MAX];
                temp_cfg[i].temp_DO_CA = new DOCached[clsGlobal.DO_CHANNEL_MAX];
            }
        }

        public int copy_main()
        {

            try
            {
                // Takes the count from the global source array. The six copies run in order, so an
                // exception stops the rest and leaves the arrays copied before it already
                // overwritten.
                Array.Copy(clsGlobal.AnalogNonCachedArray, temp_cfg[0].temp_AI_NCA, clsGlobal.AnalogNonCachedArray.LongLength);
                Array.Copy(clsGlobal.AnalogCachedArray, temp_cfg[0].temp_AI_CA, clsGlobal.AnalogCachedArray.LongLength);
                Array.Copy(clsGlobal.DINonCachedArray, temp_cfg[0].temp_DI_NCA, clsGlobal.DINonCachedArray.LongLength);
                Array.Copy(clsGlobal.DICachedArray, temp_cfg[0].temp_DI_CA, clsGlobal.DICachedArray.LongLength);
                Array.Copy(clsGlobal.DONonCachedArray, temp_cfg[0].temp_DO_NCA, clsGlobal.DONonCachedArray.LongLength);
                Array.Copy(clsGlobal.DOCachedArray, temp_cfg[0].temp_DO_CA, clsGlobal.DOCachedArray.LongLength);
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        public int main_cfg_back()
        {

            try
            {
                // Takes the count from the global destination, so each snapshot array must be at
                // least that long. If a copy fails, the arrays restored before it keep their
                // restored contents.
                Array.Copy(temp_cfg[0].temp_AI_NCA, clsGlobal.AnalogNonCachedArray, clsGlobal.AnalogNonCachedArray.LongLength);
                Array.Copy(temp_cfg[0].temp_AI_CA, clsGlobal.AnalogCachedArray, clsGlobal.AnalogCachedArray.LongLength);
                Array.Copy(temp_cfg[0].temp_DI_NCA, clsGlobal.DINonCachedArray, clsGlobal.DINonCachedArray.LongLength);
                Array.Copy(temp_cfg[0].temp_DI_CA, clsGlobal.DICachedArray, clsGlobal.DICachedArray.LongLength);
                Array.Copy(temp_cfg[0].temp_DO_NCA, clsGlobal.DONonCachedArray, clsGlobal.DONonCachedArray.LongLength);
                Array.Copy(temp_cfg[0].temp_DO_CA, clsGlobal.DOCachedArray, clsGlobal.DOCachedArray.LongLength);
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        public int copy_sub(byte index)
        {

            try
            {
                // An index past the last slot throws inside the try and comes back as -1 instead
                // of an exception.
                Array.Copy(clsGlobal.AnalogNonCachedArray, temp_cfg[index].temp_AI_NCA, clsGlobal.AnalogNonCachedArray.LongLength);
                Array.Copy(clsGlobal.AnalogCachedArray, temp_cfg[index].temp_AI_CA, clsGlobal.AnalogCachedArray.LongLength);
                Array.Copy(clsGlobal.DINonCachedArray, temp_cfg[index].temp_DI_NCA, clsGlobal.DINonCachedArray.LongLength);
                Array.Copy(clsGlobal.DICachedArray, temp_cfg[index].temp_DI_CA, clsGlobal.DICachedArray.LongLength);
                Array.Copy(clsGlobal.DONonCachedArray, temp_cfg[index].temp_DO_NCA, clsGlobal.DONonCachedArray.LongLength);
                Array.Copy(clsGlobal.DOCachedArray, temp_cfg[index].temp_DO_CA, clsGlobal.DOCachedArray.LongLength);
                return 0;
            }
            catch
            {
                return -1;
            }
        }

        public int copy_sub_back(byte index)
        {
            // Keeps the 0/-1 result in a variable and returns it after the try, with the same
            // meaning as the other methods.
            int result = 0;

            try
            {
                Array.Copy(temp_cfg[index].temp_AI_NCA, clsGlobal.AnalogNonCachedArray, clsGlobal.AnalogNonCachedArray.LongLength);
                Array.Copy(temp_cfg[index].temp_AI_CA, clsGlobal.AnalogCachedArray, clsGlobal.AnalogCachedArray.LongLength);
                Array.Copy(temp_cfg[index].temp_DI_NCA, clsGlobal.DINonCachedArray, clsGlobal.DINonCachedArray.LongLength);
                Array.Copy(temp_cfg[index].temp_DI_CA, clsGlobal.DICachedArray, clsGlobal.DICachedArray.LongLength);
                Array.Copy(temp_cfg[index].temp_DO_NCA, clsGlobal.DONonCachedArray, clsGlobal.DONonCachedArray.LongLength);
                Array.Copy(temp_cfg[index].temp_DO_CA, clsGlobal.DOCachedArray, clsGlobal.DOCachedArray.LongLength);
            }
            catch
            {
                result = -1;
            }

            return result;
        }
    }
}
