/*
 * Adds to PrintController a Print method that sends 0x1D, 0x2F, 0 to print the buffer already
 * prepared on the printer. It also adds four virtual feed and form-feed operations whose base
 * bodies do nothing, so only overrides have any effect.
 */
using System;






namespace Com.VelsaTia

{
    public partial class PrintController

    {

        /// <summary>

        /// 打印早已预制好要打印的缓存

        /// </summary>

        public void Print()
        {

            SendCommand(((char)0x1d).ToString() + ((char)(byte)0x2F).ToString() + ((char)00).ToString());



        }





        //二级打印页按

        public virtual void EmulateFormFeedButtonDown()
        {



        }

        //二级打印页放

        public virtual void EmulateFormFeedButtonUp()
        {



        }



        /// <summary>

        /// 加紧进纸

        /// </summary>

        public virtual void AccelerationPaperFeed()

        {







        }



        /// <summary>

        /// 正常进纸

        /// </summary>

        public virtual void NormalPaperFeed()

        {





        }



    }

}
