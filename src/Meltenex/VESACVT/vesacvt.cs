/*
 * Computes display timings (pixel clock, line and frame totals, porch and sync widths) from a
 * requested resolution and field rate, using either a reduced-blanking or a normal-blanking
 * formula. calculateTiming rounds the width to 8-pixel cells and picks a vertical sync width by
 * matching the resolution to known aspect ratios. It then estimates the line period, derives the
 * blanking and the totals, and rounds the clock down to a 0.05 MHz step. Achieved rates are
 * recomputed from that rounded clock before the results are packed into a TIMINGRESULT. Every step
 * can be traced into the shared STRINGOUT_VERBOSE writer through print_value, gated by VERBOSE.
 * CalculatePixelClock repeats the reduced-blanking path with caller-supplied margins and returns
 * only the clock.
 */
using System;

namespace Meltenex.VESACVT {
    /// <summary>
    /// Holds no state other than the verbose flag and the trace writer, both static and shared by
    /// all callers.
    /// </summary>
    public static class VESACVT {

        //VERBOSE logging
        private static bool _VERBOSE = false;
        /// <summary>
        /// When true, each step of calculateTiming appends one line to STRINGOUT_VERBOSE; when
        /// false nothing is written, but the buffer is still emptied at the start of each call.
        /// </summary>
        public static bool VERBOSE {
            get { return _VERBOSE; }
            set { _VERBOSE = value; }
        }

        /// <summary>
        /// Shared by every call and every caller; each call starts it afresh.
        /// </summary>
        public static readonly System.IO.StringWriter STRINGOUT_VERBOSE = new System.IO.StringWriter();
        
        public struct OPTIONS
        {
            int x, y, reduced_blank, interlaced, xf86mode, fbmode;
            float v_freq;
        }

        /// <summary>
        /// The horizontal and vertical position fields are cumulative: active size, then plus front
        /// porch, then plus sync, then the full total. Margins are stored separately and are
        /// counted in the totals only.
        /// </summary>
        public struct TIMINGRESULT
        {
            public int hRes;
            public int hRes_fporch;
            public int hRes_fPorch_sync;
            public int hTotal;
            public int vRes;
            public int vRes_fPorch;
            public int vRes_fPorch_sync;
            public int vTotal;
            

            /// <summary>
            /// In MHz, rounded down to a multiple of 0.05; h_freq is in kHz and the rates are in
            /// Hz.
            /// </summary>
            public double pixelClock;
            public double h_freq;
            /// <summary>
            /// The field rate the caller asked for, whereas real_v_rate is the rate the rounded
            /// clock actually gives.
            /// </summary>
            public double v_freq;
            public double real_v_rate;
            public bool isReducedBlank;
            public bool isInterlaced;
	    public double hRightMargin;
            public double hLeftMargin;
            public double vTopMargin;
            public double vBotMargin;
            public double hFrontPorch;
            public double hSyncWidth;
            public double vFrontPorch;
            public double vSyncWidth;
        }
        /// <summary>
        /// Clock granularity in MHz; both paths round the pixel clock down to it.
        /// </summary>
        private const double def_CLOCK_STEP = 0.05;
        private const double def_MARGIN_PERCENT = 1.8;
        private const double def_H_SYNC_PER = 8.0;
        private const double def_CELL_GRAN = 8.4999;
        /// <summary>
        /// Width, margins and the normal-mode horizontal sync are rounded down to multiples of this
        /// 8-pixel cell.
        /// </summary>
        private const double def_CELL_GRAN_RND = 8.0;
        private const double def_MIN_V_BPORCH = 3.0;
        private const double def_MIN_V_BPORCH_RND = 3.0;
        private const double def_M = 600.0;
        private const double def_C = 40.0;
        private const double def_K = 128.0;
        private const double def_J = 20.0;
        /// <summary>
        /// In microseconds, like the other period constants here, so dividing it by the line period
        /// in microseconds gives a line count.
        /// </summary>
        private const double def_MIN_VSYNC_BP = 550.0;
        private const double def_H_SYNC_PERCENT = 8.0;
        private const double def_RB_MIN_V_BPORCH = 6.0;
        private const double def_RB_V_FPORCH = 3.0;
        /// <summary>
        /// Minimum reduced-blanking vertical blank time in microseconds; the fixed reduced-blanking
        /// horizontal sync and blank widths below are in pixels.
        /// </summary>
        private const double def_RB_MIN_V_BLANK = 460.0;
        private const double def_RB_H_SYNC = 32.0;
        private const double def_RB_H_BLANK = 160.0;
        private const double def_C_PRIME = 30.0;
        private const double def_M_PRIME = 300.0;

        /// <summary>
        /// n is only a step label for the trace and is printed as a number, so 2.5-style labels are
        /// written directly instead.
        /// </summary>
        private static void print_value(double n, string name, double val)
        {
            if(VERBOSE) STRINGOUT_VERBOSE.WriteLine(n + ": " + name + ": " + val);
        }

        /// <summary>
        /// freq is the field rate in Hz; when interlaced, vertical quantities are per field (half
        /// the lines). All arithmetic is in double, so a zero freq gives non-finite values rather
        /// than an exception.
        /// </summary>
        public static VESACVT.TIMINGRESULT calculateTiming(int h_pixels, int v_lines, float freq, bool interlaced, bool reduced_blank = true, bool margins = false)
        {
            // Empties the shared buffer so it holds only this call's trace.
            STRINGOUT_VERBOSE.GetStringBuilder().Clear();
            double h_blank;
            double h_period_est;
            double v_sync;

            double total_v_lines;
            double total_pixels;
            double ideal_duty_cycle;


            double h_sync;

            string aspect_ratio;


            double vfreq = freq;
            print_value(1, "[V FIELD RATE RQD]", vfreq);

            // Example: 1366 / 8 = 170.75, floored to 170 cells, gives 1360.
            double hpixels_rnd = Math.Floor(h_pixels/def_CELL_GRAN_RND)*def_CELL_GRAN_RND;
            print_value(2, "[H PIXELS RND]", hpixels_rnd);



            // The rounded width is compared with v_lines times each ratio, also rounded down to 8,
            // in this order. Example: 1366x768 gives 1360, and 768 * 16 / 9 = 1365.3 also rounds
            // to 1360, so it matches 16:9 and gets a 5-line sync. The full v_lines is used even
            // when interlaced.
            if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 4 / 3 / def_CELL_GRAN_RND))
            {
                aspect_ratio = "4:3";
                v_sync = 4;
            }
            else if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 16 / 9 / def_CELL_GRAN_RND))
            {
                aspect_ratio = "16:9";
                v_sync = 5;
            }
            else if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 16 / 10 / def_CELL_GRAN_RND))
            {
                aspect_ratio = "16:10";
                v_sync = 6;
            }
            else if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 5 / 4 / def_CELL_GRAN_RND))
            {
                aspect_ratio = "5:4";
                v_sync = 7;
            }
            else if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 15 / 9 / def_CELL_GRAN_RND))
            {
                aspect_ratio = "15:9";
                v_sync = 7;
            }
            else{
                aspect_ratio = "Custom";
                v_sync = 10;
            }
            
            if (VERBOSE)
            {
                STRINGOUT_VERBOSE.WriteLine(" 2.5: [ASPECT_RATIO]           :" + aspect_ratio);
                STRINGOUT_VERBOSE.WriteLine(" 2.5: [V SYNC]                 :" + v_sync);
            }

            // 1.8 percent per side, rounded down to whole cells. Example: 1920 * 0.018 = 34.56
            // gives 32.
            double left_margin = margins ? Math.Floor(hpixels_rnd * def_MARGIN_PERCENT / 100 / def_CELL_GRAN_RND) * def_CELL_GRAN_RND : 0;
            double right_margin = left_margin;
            print_value(3, "[LEFT MARGIN (PIXELS)]", left_margin);
            print_value(3, "[RIGHT MARGIN (PIXELS)]", right_margin);

            double total_active_pixels = hpixels_rnd + left_margin + right_margin;
            print_value(4, "[TOTAL ACTIVE PIXELS]", total_active_pixels);

            // Interlaced input is halved to lines per field, rounded down, e.g. 1081 gives 540.
            double v_lines_rnd = interlaced ? Math.Floor((float)v_lines / 2) : Math.Floor((double)((float)v_lines));
            print_value(5, "[V LINES RND]", v_lines_rnd);

            double top_margin, bot_margin;
            // Example: 1080 lines give 19.44, so 19 lines top and bottom.
            top_margin = bot_margin = margins ? Math.Floor((def_MARGIN_PERCENT / 100) * v_lines_rnd) : 0;
            print_value(6, "[TOP MARGIN (LINES)]", top_margin);
            print_value(6, "[BOT MARGIN (LINES)]", bot_margin);

            double interlace = interlaced ? 0.5 : 0;
            print_value(7, "[INTERLACE]", interlace);

            double pixel_freq;

            // Example, used through the reduced-blanking steps: 1920x1080 at 60 Hz with no margins
            // gives (16666.7 - 460) / 1080 = 15.006 µs per line.
            if (reduced_blank)
            {
                h_blank = def_RB_H_BLANK;


                h_period_est = (1000000 / vfreq - def_RB_MIN_V_BLANK)
                    / (v_lines_rnd + top_margin + bot_margin);
                print_value(8, "[H PERIOD EST]", h_period_est);
                

                double vbi_lines = def_RB_MIN_V_BLANK / h_period_est;
                print_value(9, "[Actual VBI LINES]", vbi_lines);
                // 460 / 15.006 = 30.65 becomes 31; the +1 keeps the blank at or above 460 µs.
                vbi_lines = Math.Floor(vbi_lines) + 1;
                print_value(9, "[VBI LINES]", vbi_lines);

                // Back porch plus sync plus front porch, e.g. 3 + 5 + 3 = 11 for 16:9; 31 exceeds
                // it, so 31 stays.
                double rb_min_vbi = def_MIN_V_BPORCH + v_sync + def_RB_V_FPORCH;
                double vbi_lines_act = vbi_lines < rb_min_vbi ? rb_min_vbi : vbi_lines;
                print_value(10, "[Minimum VBI Lines]", rb_min_vbi);
                print_value(10, "[ACT VBI LINES]", vbi_lines_act);


                total_v_lines = vbi_lines_act + v_lines_rnd + top_margin +
                    bot_margin + interlace;
                print_value(11, "[TOTAL V LINES]", total_v_lines);


                total_pixels = total_active_pixels + def_RB_H_BLANK;
                print_value(12, "[TOTAL PIXELS]", total_pixels);

                // 60 * 1111 * 2080 / 1e6 = 138.6528 MHz, rounded down to 138.65.
                pixel_freq = vfreq * total_v_lines * total_pixels / 1000000;
                print_value(13, "[Non-rounded PIXEL FREQ]", pixel_freq);

                pixel_freq = def_CLOCK_STEP * Math.Floor(pixel_freq / def_CLOCK_STEP);
                print_value(13, "[ACT PIXEL FREQ]", pixel_freq);


            }
            else
            {
                // Divides the time left after the 550 µs sync and back porch by the field lines
                // plus the 3-line porch. Example: 1920x1080 at 60 Hz gives 16116.7 / 1083 = 14.881
                // µs.
                h_period_est = ((1 / vfreq - (def_MIN_VSYNC_BP / 1000 / 1000)) /
                    (v_lines_rnd + 2 * top_margin + def_MIN_V_BPORCH + interlace)
                    * 1000 * 1000);
                print_value(8, "[H PERIOD EST]", h_period_est);

                double vsync_plus_bp = def_MIN_VSYNC_BP / h_period_est;
                print_value(9, "[Actual V_SYNC_BP]", vsync_plus_bp);
                // 550 / 14.881 = 36.96 becomes 37, which is then raised to at least v_sync + 3 (8
                // for 16:9).
                vsync_plus_bp = Math.Floor(vsync_plus_bp) + 1;
                print_value(9, "[Estimated V_SYNC_BP]", vsync_plus_bp);
                double v_sync_bp_minimum = v_sync + def_MIN_V_BPORCH;

                vsync_plus_bp = vsync_plus_bp < (v_sync_bp_minimum) ?
                    v_sync_bp_minimum : vsync_plus_bp;
                print_value(9, "[V_SYNC_BP]", vsync_plus_bp);
                print_value(10, "[Back porch]", vsync_plus_bp - v_sync);

                // The trailing def_MIN_V_BPORCH term is the 3-line front porch, the same constant
                // later reported as V FRONT PORCH. Example: 1080 + 37 + 3 = 1120.
                total_v_lines = v_lines_rnd + top_margin + bot_margin +
                    vsync_plus_bp + interlace + def_MIN_V_BPORCH;
                print_value(11, "[TOTAL V LINES]", total_v_lines);


                // Example: a 14.881 µs period gives 30 - 4.464 = 25.54 percent.
                ideal_duty_cycle = def_C_PRIME - (def_M_PRIME * h_period_est / 1000);
                print_value(12, "[IDEAL DUTY CYCLE]", ideal_duty_cycle);


                // The duty cycle is never taken below 20 percent.
                double h_blank_est = ideal_duty_cycle < def_J ? def_J : ideal_duty_cycle;

                // Blanking is rounded down to a multiple of 16 so that each half is whole 8-pixel
                // cells. Example: 1920 * 25.54 / 74.46 = 658.5 becomes 656.
                h_blank = Math.Floor(total_active_pixels * h_blank_est
                    / (100 - h_blank_est) / (2 * def_CELL_GRAN_RND)) *
                    (2 * def_CELL_GRAN_RND);

                print_value(13, "[H BLANK]", h_blank);


                total_pixels = total_active_pixels + h_blank;
                print_value(14, "[TOTAL PIXELS]", total_pixels);

                // Example: 2576 / 14.881 µs = 173.107, rounded down to 173.10 MHz.
                pixel_freq = total_pixels / h_period_est;
                print_value(15, "[Non-rounded PIXEL FREQ]", pixel_freq);

                pixel_freq = def_CLOCK_STEP * Math.Floor(pixel_freq / def_CLOCK_STEP);
                print_value(15, "[ACT PIXEL FREQ]", pixel_freq);
            }
            // Step labels differ by path because the normal path logs two more numbered steps.
            int j;
            // Uses the clock as rounded to its 0.05 MHz step, as returned. Example: 138.65 MHz /
            // 2080 pixels gives 66.66 kHz, and 66.66 kHz / 1111 lines gives 59.999 Hz.
            double h_freq = (1000 * pixel_freq / total_pixels);
            print_value(j = reduced_blank ? 14 : 16, "[ACT H FREQ]", h_freq);
            j++;
            double v_freq = (1000 * h_freq / total_v_lines);
            print_value(j, "[ACT FIELD RATE]", v_freq);
            j++;
            // Only traced; the result carries field rates, not this frame rate.
            double frame_rate = interlaced ? v_freq / 2 : v_freq;
            print_value(j, "[ACT FRAME RATE]", frame_rate);


            // Half the blanking is back porch. The front porch is what remains after sync.
            // Example: reduced blanking gives 160 - 80 - 32 = 48, and normal 1920x1080 gives sync
            // floor(0.08 * 2576 / 8) * 8 = 200 and front porch 656 - 328 - 200 = 128.
            double h_back_porch = h_blank / 2;
            print_value(20, "[H BACK PORCH]", h_back_porch);

            if (reduced_blank)
            {
                h_sync = def_RB_H_SYNC;
            }
            else
            {
                h_sync = Math.Floor((def_H_SYNC_PERCENT / 100 * total_pixels / def_CELL_GRAN_RND)) * def_CELL_GRAN_RND;
            }
            print_value(21, "[H SYNC RND]", h_sync);

            double h_front_porch = h_blank - h_back_porch - h_sync;
            print_value(22, "[H FRONT PORCH]", h_front_porch);


            // Both constants are 3 lines, so the vertical front porch is 3 in either mode.
            double v_front_porch = reduced_blank ? def_RB_V_FPORCH : def_MIN_V_BPORCH;
            print_value(23, "[V FRONT PORCH]", v_front_porch);


			// The int casts truncate. Example: reduced-blanking 1920x1080 gives horizontal 1920,
			// 1968, 2000, 2080 and vertical 1080, 1083, 1088, 1111. An interlaced total with its
			// half line loses the 0.5 in vTotal.
			TIMINGRESULT t = new TIMINGRESULT();
			t.hRes = (int)hpixels_rnd;
            t.hRes_fporch = (int)(hpixels_rnd + h_front_porch);
            t.hFrontPorch = h_front_porch;
			t.hRes_fPorch_sync = (int)(hpixels_rnd + h_front_porch + h_sync);
			t.hSyncWidth = h_sync;
			t.hTotal = (int)total_pixels;
			t.hRightMargin = right_margin;
			t.hLeftMargin = left_margin;
			
			t.vRes = (int)v_lines_rnd;
			t.vRes_fPorch = (int)(v_lines_rnd + v_front_porch);
            t.vFrontPorch = v_front_porch;
			t.vRes_fPorch_sync = (int)(v_lines_rnd + v_front_porch + v_sync);
			t.vSyncWidth = v_sync;
			t.vTotal = (int)total_v_lines;
			t.vTopMargin = top_margin;
			t.vBotMargin = bot_margin;
			
			t.pixelClock = pixel_freq;
			t.h_freq = h_freq;
			t.v_freq = freq;
            t.real_v_rate = v_freq;
            t.isInterlaced = interlaced;
            t.isReducedBlank = reduced_blank;
			
            return t;
        }

        /// <summary>
        /// Repeats the reduced-blanking clock steps without tracing and without clearing the
        /// buffer. Margins come from the caller, and the active width uses the unrounded h_pixels;
        /// the rounded width is used only for the aspect test. So 1366 wide gives 1526 total pixels
        /// here, but 1520 in calculateTiming.
        /// </summary>
        internal static double CalculatePixelClock(int h_pixels, int v_lines, double left_margin, double right_margin, double top_margin, double bot_margin, double freq, bool interlaced)
        {
            double interlace = interlaced ? 0.5 : 0;

            double v_sync;

            double vfreq = freq;

            double vlprime = interlaced ? Math.Floor((float)v_lines / 2) : Math.Floor((double)((float)v_lines));

            // Line period estimate in microseconds; h_prime then holds the vertical blanking line
            // count, floored plus one as in calculateTiming.
            double _h_prime = (1000000 / vfreq - def_RB_MIN_V_BLANK) / (vlprime + top_margin + bot_margin);
            double h_prime = Math.Floor(def_RB_MIN_V_BLANK / _h_prime) + 1;

            double total_active_pixels = h_pixels + left_margin + right_margin;

            double hpixels_rnd = Math.Floor(h_pixels / def_CELL_GRAN_RND) * def_CELL_GRAN_RND;
            if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 4 / 3 / def_CELL_GRAN_RND))
            {
                v_sync = 4;
            }
            else if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 16 / 9 / def_CELL_GRAN_RND))
            {
                v_sync = 5;
            }
            else if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 16 / 10 / def_CELL_GRAN_RND))
            {
                v_sync = 6;
            }
            else if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 5 / 4 / def_CELL_GRAN_RND))
            {
                v_sync = 7;
            }
            else if (hpixels_rnd == def_CELL_GRAN_RND * Math.Floor((float)v_lines * 15 / 9 / def_CELL_GRAN_RND))
            {
                v_sync = 7;
            }
            else
            {
                v_sync = 10;
            }

            double rb_min_vbi = def_MIN_V_BPORCH + v_sync + def_RB_V_FPORCH;
            // The blanking is raised to the minimum of back porch, sync and front porch lines when
            // the estimate falls short.
            double vbi_lines_act = h_prime < rb_min_vbi ? rb_min_vbi : h_prime;

            double total_v_lines = vbi_lines_act + vlprime + top_margin + bot_margin + interlace;

            double total_pixels = total_active_pixels + def_RB_H_BLANK;

            // With no margins and the same inputs, this matches calculateTiming, e.g. 138.65 MHz
            // for 1920x1080 at 60 Hz.
            double pixel_freq = vfreq * total_v_lines * total_pixels / 1000000;
            pixel_freq = def_CLOCK_STEP * Math.Floor(pixel_freq / def_CLOCK_STEP);

            return pixel_freq;
        }
    }


}
