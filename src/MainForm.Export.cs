/*
 * Converts the byte range from m_loggeddata_start to m_loggeddata_end of the logged buffer into an
 * MDF, 2D or CSV file on a BackgroundWorker thread, reports percent progress, and leaves null or
 * an error message in e.Result. It first builds one frequency-group description per rate that has
 * channels, using the channel list in m_configfile, and passes that array to whichever writer is
 * chosen. The buffer is read as consecutive runs, one per entry of the lap-time table, each padded
 * to a multiple of the page size, followed by a final run that stops one page before the end of
 * the range. Inside a run, log frames are walked with a 128-frame counter that decides which
 * slower-rate packets follow the 200Hz one, and the time axis advances by the shortest interval
 * present in each frame. Each exporter first skips runs and frames up to the start byte while
 * still counting time, then writes every remaining packet. MDF and 2D then add lap markers that
 * fall between the start and end times.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;

namespace ECULogger
{
   public partial class CMainForm : Form
   {
      #region Methods

      // process export
      private void exportJobCreate_DoWork(object sender, DoWorkEventArgs e)
      {
         // Stays empty unless a writer throws ApplicationException, in which case it holds that
         // exception's message. At the end an empty value becomes a null e.Result, and any other
         // value is returned as the result.
         string exporterror = string.Empty;
         // Last computed percentage, shared by the write loops of whichever exporter runs and
         // recomputed after every frame they close.
         int currentprogress = 0;
         // Last percentage sent. ReportProgress is called only when currentprogress differs from
         // this value, so the form gets one event per change instead of one per frame. It starts
         // at 0, which matches the ReportProgress(0) sent before any writing.
         int oldprogress = 0;
         // e.Argument must be an argExportJobCreate, or this cast throws InvalidCastException
         // before anything is written. It carries the export kind, output path, date and time
         // parts, ECU info and the lap-time table.
         argExportJobCreate argexportjobcreate = (argExportJobCreate)e.Argument;
         // Each run after the first starts on a multiple of this size. The end of each run is
         // rounded up to the next page before the following run is read, and the last run stops
         // one page short of m_loggeddata_end.
         int pagesize = database_pagesize;
         // Byte length of the export range. It feeds only the record-count estimates of the groups
         // and the closing debug lines. The loops compare positions against m_loggeddata_start and
         // m_loggeddata_end directly.
         int exportsize = m_loggeddata_end - m_loggeddata_start;

         (uint logframesize, uint logframetime) = m_configfile.GetLogFrameSize();

         // logframetime is divided by 1000 here to show seconds, so it is in milliseconds, like
         // the lap times. logframesize divided by logframetime is the byte rate that later turns
         // each run's duration into a byte length.
         logDebugMsg(String.Format("logframe size is {0} bytes, duration of 1 frame is {1:.00} sec", logframesize, logframetime / 1000f));

         // Each group index equals the number of faster rates that have channels. Example: with
         // channels only at 100Hz and 25Hz, freq200group and freq100group are 0, freq50group and
         // freq25group are 1, and every slower index is 2. The array then gets length 2, so 100Hz
         // lands in slot 0 and 25Hz in slot 1.
         int freq200group = 0;
         int freq100group = freq200group + (m_configfile.Get200HzCount() > 0 ? 1 : 0);
         int freq50group = freq100group + (m_configfile.Get100HzCount() > 0 ? 1 : 0);
         int freq25group = freq50group + (m_configfile.Get50HzCount() > 0 ? 1 : 0);
         int freq12group = freq25group + (m_configfile.Get25HzCount() > 0 ? 1 : 0);
         int freq6group = freq12group + (m_configfile.Get12HzCount() > 0 ? 1 : 0);
         int freq3group = freq6group + (m_configfile.Get6HzCount() > 0 ? 1 : 0);
         // freq1group counts every faster rate with channels, so adding one more when 1Hz has
         // channels gives the array length below. If no rate has channels, the array is empty.
         int freq1group = freq3group + (m_configfile.Get3HzCount() > 0 ? 1 : 0);

         // the length counts only rates with channels. A rate without channels shares its index
         // with the next rate that has them, so nothing may be written under the index of an
         // empty rate. The record writes below select by packet size, not channel count, so they
         // rely on every group with a nonzero packet size also having channels.
         MDF.freqgroupconfig_t[] freqgroupconfigs = new MDF.freqgroupconfig_t[freq1group + (m_configfile.Get1HzCount() > 0 ? 1 : 0)];

         // the eight rate blocks below differ only in the rate, the sample interval and the
         // ErrorPos rule at 25Hz, so a change to one must be made to all eight. After the channel
         // loop the group is sized as whole log frames rounded up, times the 200Hz samples per log
         // frame, at 0.005 s per sample. Example: exportsize 10000 and logframesize 4096 give
         // (10000 + 4095) / 4096 = 3 log frames, and with 4 samples per log frame that is 12
         // records. This is only an estimate. The counts actually written are set at the end
         // through writeRecordCount.
         if (m_configfile.Get200HzCount() > 0)
         {
            // One description per configured channel of this rate, stored in the same order as the
            // indexes passed to Get200HzChannel. The group keeps them in that order.
            MDF.datachannelconfig_t[] datachannelconfigs = new MDF.datachannelconfig_t[m_configfile.Get200HzCount()];

            // Get200HzCount() is read again on each loop test. It is assumed not to change while
            // the export runs.
            for (int i = 0; i < m_configfile.Get200HzCount(); i++)
            {
               // channelinfo_t supplies the name, unit, type, byte size, range, description, notes
               // and the two gain/offset pairs used below.
               CConfigurationFile.channelinfo_t _200Hz_channel = m_configfile.Get200HzChannel(i);
               float offset1;
               float offset2;
               MDF.conversiontype_t conversiontype;

               // zero & one channels are linear, others are rational

               if (_200Hz_channel.gain2 == 0 && _200Hz_channel.offset2 == 1)
               {
                  // The conversion type is picked from the configured gains and offsets, before
                  // the zero adjustment. Example: gain1 1, offset1 0, gain2 0, offset2 1 give
                  // onetoone. gain1 0.25 with the same second pair gives linear. Any gain2 other
                  // than 0, or offset2 other than 1, gives rational.
                  if (_200Hz_channel.gain1 == 1 && _200Hz_channel.offset1 == 0)
                  {
                     conversiontype = MDF.conversiontype_t.onetoone;
                  }

                  else
                  {
                     conversiontype = MDF.conversiontype_t.linear;
                  }
               }

               else
               {
                  // Reached whenever the second pair is not exactly gain2 0 and offset2 1,
                  // whatever the first pair holds.
                  conversiontype = MDF.conversiontype_t.rational;
               }

               // if zero flag, adapt offset

               if (_200Hz_channel.zeroflag)
               {
                  // Subtracting zeroconst times each gain from each offset turns gain·x + offset
                  // into gain·(x − zeroconst) + offset, which is the same as taking zeroconst off
                  // the raw value first. Example: gain1 0.5, offset1 10 and zeroconst 100 give
                  // offset1 = 10 − 50 = −40.
                  if (_200Hz_channel.channelType == channeltype_t.decimalsigned)
                  {
                     // signed channels convert zeroconst through Int32 first, so it enters the
                     // product as a signed 32-bit integer. The unsigned branch uses it
                     // directly, as the float it already is.
                     offset1 = _200Hz_channel.offset1 - (Int32)_200Hz_channel.zeroconst * _200Hz_channel.gain1;
                     // The Int32 cast truncates toward zero, so a zeroconst of 100.7 enters as 100
                     // here but as 100.7 in the branch below. When gain2 is 0, as it is for every
                     // onetoone or linear channel, offset2 comes out unchanged.
                     offset2 = _200Hz_channel.offset2 - (Int32)_200Hz_channel.zeroconst * _200Hz_channel.gain2;
                  }

                  else
                  {
                     // Every channel type other than decimalsigned takes this path, with zeroconst
                     // used untruncated.
                     offset1 = _200Hz_channel.offset1 - _200Hz_channel.zeroconst * _200Hz_channel.gain1;
                     offset2 = _200Hz_channel.offset2 - _200Hz_channel.zeroconst * _200Hz_channel.gain2;
                  }
               }
               
               else
               {
                  // Without the zero flag, zeroconst is ignored and the configured offsets pass
                  // through as they are.
                  offset1 = _200Hz_channel.offset1;
                  offset2 = _200Hz_channel.offset2;
               }

               // define dataconfiguration

               datachannelconfigs[i] = new MDF.datachannelconfig_t(_200Hz_channel.channelName,
                  _200Hz_channel.channelName,
                  _200Hz_channel.unit,
                  _200Hz_channel.channelType == channeltype_t.decimalsigned ? MDF.datatype_t.deci : MDF.datatype_t.value,
                  _200Hz_channel.channelSize == 4 ? MDF.datasize_t.quad : _200Hz_channel.channelSize == 2 ? MDF.datasize_t.word : MDF.datasize_t.@byte,
                  database_isBigEndian ? MDF.endianess_t.big : MDF.endianess_t.little,
                  _200Hz_channel.min,
                  _200Hz_channel.max,
                  conversiontype,
                  _200Hz_channel.channelDescription,
                  _200Hz_channel.channelNotes,
                  _200Hz_channel.gain1,
                  offset1,
                  _200Hz_channel.gain2,
                  offset2);

               // The description above repeats the channel name in its first two arguments and
               // maps decimalsigned to deci and any other type to value. It maps byte size 4 to
               // quad, 2 to word and every other size to byte, and takes endianness for all
               // channels from database_isBigEndian. This debug line shows gain1 with two decimals
               // and the other scaling values in default format.
               logDebugMsg(String.Format("200Hz Channel {0}, data type: {1}, size: {2}, endian: {3}, scaling<G1={4:.00},O1={5},G2={6},O2={7}>",
                  datachannelconfigs[i].name,
                  datachannelconfigs[i].datatype,
                  datachannelconfigs[i].datasize,
                  datachannelconfigs[i].endianess,
                  datachannelconfigs[i].gain1,
                  datachannelconfigs[i].offset1,
                  datachannelconfigs[i].gain2,
                  datachannelconfigs[i].offset2));
            }

            // set up freqgroup config for 200Hz

            freqgroupconfigs[freq200group] = new MDF.freqgroupconfig_t(((exportsize + (int)logframesize - 1) / (int)logframesize) * (int)m_configfile.GetLogFrame200HzSamples(), 0.005, datachannelconfigs);
         }

         // 100Hz block. It repeats the channel construction of the 200Hz block with a 0.01 s
         // interval and a record estimate from GetLogFrame100HzSamples, and stores the group in
         // slot freq100group.
         if (m_configfile.Get100HzCount() > 0)
         {
            // Sized by Get100HzCount(), which is known to be above zero inside this block, so the
            // group never receives an empty channel list.
            MDF.datachannelconfig_t[] datachannelconfigs = new MDF.datachannelconfig_t[m_configfile.Get100HzCount()];

            for (int i = 0; i < m_configfile.Get100HzCount(); i++)
            {
               // Channels are read by index from 0 to Get100HzCount() − 1.
               CConfigurationFile.channelinfo_t _100Hz_channel = m_configfile.Get100HzChannel(i);
               float offset1;
               float offset2;
               MDF.conversiontype_t conversiontype;

               // zero & one channels are linear, others are rational

               if (_100Hz_channel.gain2 == 0 && _100Hz_channel.offset2 == 1)
               {
                  // Example: a channel with gain1 1 and offset1 0 but gain2 0.5 becomes rational
                  // below, because the second pair is tested first.
                  if (_100Hz_channel.gain1 == 1 && _100Hz_channel.offset1 == 0)
                  {
                     conversiontype = MDF.conversiontype_t.onetoone;
                  }

                  else
                  {
                     conversiontype = MDF.conversiontype_t.linear;
                  }
               }

               else
               {
                  // Example: gain2 0 with offset2 2 also lands here, since offset2 must be exactly
                  // 1 for the linear forms.
                  conversiontype = MDF.conversiontype_t.rational;
               }

               // if zero flag, adapt offset

               if (_100Hz_channel.zeroflag)
               {
                  if (_100Hz_channel.channelType == channeltype_t.decimalsigned)
                  {
                     // Example for a signed channel: zeroconst −3.8 is truncated to −3, so with
                     // gain1 2 and offset1 0 the new offset1 is 0 − (−3 × 2) = 6.
                     offset1 = _100Hz_channel.offset1 - (Int32)_100Hz_channel.zeroconst * _100Hz_channel.gain1;
                     offset2 = _100Hz_channel.offset2 - (Int32)_100Hz_channel.zeroconst * _100Hz_channel.gain2;
                  }

                  else
                  {
                     // No truncation here: zeroconst −3.8 with gain1 2 and offset1 0 gives 0 −
                     // (−7.6) = 7.6.
                     offset1 = _100Hz_channel.offset1 - _100Hz_channel.zeroconst * _100Hz_channel.gain1;
                     offset2 = _100Hz_channel.offset2 - _100Hz_channel.zeroconst * _100Hz_channel.gain2;
                  }
               }

               else
               {
                  // The configured offsets are used as they are, so the zero-adjusted and
                  // unadjusted paths differ only when zeroflag is set and zeroconst times a gain
                  // is nonzero.
                  offset1 = _100Hz_channel.offset1;
                  offset2 = _100Hz_channel.offset2;
               }

               // define dataconfiguration

               datachannelconfigs[i] = new MDF.datachannelconfig_t(_100Hz_channel.channelName,
                  _100Hz_channel.channelName,
                  _100Hz_channel.unit,
                  _100Hz_channel.channelType == channeltype_t.decimalsigned ? MDF.datatype_t.deci : MDF.datatype_t.value,
                  _100Hz_channel.channelSize == 4 ? MDF.datasize_t.quad : _100Hz_channel.channelSize == 2 ? MDF.datasize_t.word : MDF.datasize_t.@byte,
                  database_isBigEndian ? MDF.endianess_t.big : MDF.endianess_t.little,
                  _100Hz_channel.min,
                  _100Hz_channel.max,
                  conversiontype,
                  _100Hz_channel.channelDescription,
                  _100Hz_channel.channelNotes,
                  _100Hz_channel.gain1,
                  offset1,
                  _100Hz_channel.gain2,
                  offset2);

               // Logged once per channel, before the group exists. The group entry is created only
               // after this loop ends.
               logDebugMsg(String.Format("100Hz Channel {0}, data type: {1}, size: {2}, endian: {3}, scaling<G1={4:.00},O1={5},G2={6},O2={7}>",
                  datachannelconfigs[i].name,
                  datachannelconfigs[i].datatype,
                  datachannelconfigs[i].datasize,
                  datachannelconfigs[i].endianess,
                  datachannelconfigs[i].gain1,
                  datachannelconfigs[i].offset1,
                  datachannelconfigs[i].gain2,
                  datachannelconfigs[i].offset2));
            }

            // set up freqgroup config for 100Hz

            freqgroupconfigs[freq100group] = new MDF.freqgroupconfig_t(((exportsize + (int)logframesize - 1) / (int)logframesize) * (int)m_configfile.GetLogFrame100HzSamples(), 0.01, datachannelconfigs);
         }

         // 50Hz block, slot freq50group, interval 0.02 s. Only the rate-specific getters and the
         // interval differ from the blocks above.
         if (m_configfile.Get50HzCount() > 0)
         {
            // As with the faster rates, the count is known to be above zero here, so the channel
            // array is never empty.
            MDF.datachannelconfig_t[] datachannelconfigs = new MDF.datachannelconfig_t[m_configfile.Get50HzCount()];

            for (int i = 0; i < m_configfile.Get50HzCount(); i++)
            {
               CConfigurationFile.channelinfo_t _50Hz_channel = m_configfile.Get50HzChannel(i);
               float offset1;
               float offset2;
               MDF.conversiontype_t conversiontype;

               // zero & one channels are linear, others are rational

               if (_50Hz_channel.gain2 == 0 && _50Hz_channel.offset2 == 1)
               {
                  // Both values of the first pair must match for onetoone. For example, offset1 0
                  // with gain1 2 gives linear.
                  if (_50Hz_channel.gain1 == 1 && _50Hz_channel.offset1 == 0)
                  {
                     conversiontype = MDF.conversiontype_t.onetoone;
                  }

                  else
                  {
                     conversiontype = MDF.conversiontype_t.linear;
                  }
               }

               else
               {
                  // Rational is chosen even when gain1 is 1 and offset1 is 0, as long as the
                  // second pair differs from 0 and 1.
                  conversiontype = MDF.conversiontype_t.rational;
               }

               // if zero flag, adapt offset

               if (_50Hz_channel.zeroflag)
               {
                  if (_50Hz_channel.channelType == channeltype_t.decimalsigned)
                  {
                     // A zeroconst of 0 leaves both offsets as configured, the same result as a
                     // cleared zero flag.
                     offset1 = _50Hz_channel.offset1 - (Int32)_50Hz_channel.zeroconst * _50Hz_channel.gain1;
                     offset2 = _50Hz_channel.offset2 - (Int32)_50Hz_channel.zeroconst * _50Hz_channel.gain2;
                  }

                  else
                  {
                     // A non-signed channel with zeroconst 12 and gain1 0.1 has its offset1
                     // lowered by 1.2.
                     offset1 = _50Hz_channel.offset1 - _50Hz_channel.zeroconst * _50Hz_channel.gain1;
                     offset2 = _50Hz_channel.offset2 - _50Hz_channel.zeroconst * _50Hz_channel.gain2;
                  }
               }

               else
               {
                  // Same pass-through as at the faster rates. The adjusted offsets reach only the
                  // description built below.
                  offset1 = _50Hz_channel.offset1;
                  offset2 = _50Hz_channel.offset2;
               }

               // define dataconfiguration

               datachannelconfigs[i] = new MDF.datachannelconfig_t(_50Hz_channel.channelName,
                  _50Hz_channel.channelName,
                  _50Hz_channel.unit,
                  _50Hz_channel.channelType == channeltype_t.decimalsigned ? MDF.datatype_t.deci : MDF.datatype_t.value,
                  _50Hz_channel.channelSize == 4 ? MDF.datasize_t.quad : _50Hz_channel.channelSize == 2 ? MDF.datasize_t.word : MDF.datasize_t.@byte,
                  database_isBigEndian ? MDF.endianess_t.big : MDF.endianess_t.little,
                  _50Hz_channel.min,
                  _50Hz_channel.max,
                  conversiontype,
                  _50Hz_channel.channelDescription,
                  _50Hz_channel.channelNotes,
                  _50Hz_channel.gain1,
                  offset1,
                  _50Hz_channel.gain2,
                  offset2);

               // The logged values are read back from the stored description, so they show the
               // adjusted offsets, not the configured ones.
               logDebugMsg(String.Format("50Hz Channel {0}, data type: {1}, size: {2}, endian: {3}, scaling<G1={4:.00},O1={5},G2={6},O2={7}>",
                  datachannelconfigs[i].name,
                  datachannelconfigs[i].datatype,
                  datachannelconfigs[i].datasize,
                  datachannelconfigs[i].endianess,
                  datachannelconfigs[i].gain1,
                  datachannelconfigs[i].offset1,
                  datachannelconfigs[i].gain2,
                  datachannelconfigs[i].offset2));
            }

            // set up freqgroup config for 50Hz

            freqgroupconfigs[freq50group] = new MDF.freqgroupconfig_t(((exportsize + (int)logframesize - 1) / (int)logframesize) * (int)m_configfile.GetLogFrame50HzSamples(), 0.02, datachannelconfigs);
         }

         // 25Hz block, slot freq25group, interval 0.04 s. It is the only block whose data type
         // also depends on the channel name.
         if (m_configfile.Get25HzCount() > 0)
         {
            MDF.datachannelconfig_t[] datachannelconfigs = new MDF.datachannelconfig_t[m_configfile.Get25HzCount()];

            for (int i = 0; i < m_configfile.Get25HzCount(); i++)
            {
               // Channel data comes from Get25HzChannel in index order, as at the other rates.
               CConfigurationFile.channelinfo_t _25Hz_channel = m_configfile.Get25HzChannel(i);
               float offset1;
               float offset2;
               MDF.conversiontype_t conversiontype;

               // zero & one channels are linear, others are rational

               if (_25Hz_channel.gain2 == 0 && _25Hz_channel.offset2 == 1)
               {
                  // The conversion type follows the same gain and offset rules as at every other
                  // rate. The name rule below affects only the data type.
                  if (_25Hz_channel.gain1 == 1 && _25Hz_channel.offset1 == 0)
                  {
                     conversiontype = MDF.conversiontype_t.onetoone;
                  }

                  else
                  {
                     conversiontype = MDF.conversiontype_t.linear;
                  }
               }

               else
               {
                  conversiontype = MDF.conversiontype_t.rational;
               }

               // if zero flag, adapt offset

               if (_25Hz_channel.zeroflag)
               {
                  if (_25Hz_channel.channelType == channeltype_t.decimalsigned)
                  {
                     // The zero adjustment here tests only channelType, so a channel that becomes
                     // deci through the ErrorPos name rule still takes the untruncated branch
                     // below.
                     offset1 = _25Hz_channel.offset1 - (Int32)_25Hz_channel.zeroconst * _25Hz_channel.gain1;
                     offset2 = _25Hz_channel.offset2 - (Int32)_25Hz_channel.zeroconst * _25Hz_channel.gain2;
                  }

                  else
                  {
                     // This branch includes channels whose names end with ErrorPos but whose type
                     // is not decimalsigned.
                     offset1 = _25Hz_channel.offset1 - _25Hz_channel.zeroconst * _25Hz_channel.gain1;
                     offset2 = _25Hz_channel.offset2 - _25Hz_channel.zeroconst * _25Hz_channel.gain2;
                  }
               }

               else
               {
                  offset1 = _25Hz_channel.offset1;
                  offset2 = _25Hz_channel.offset2;
               }

               // define dataconfiguration

               datachannelconfigs[i] = new MDF.datachannelconfig_t(_25Hz_channel.channelName,
                  _25Hz_channel.channelName,
                  _25Hz_channel.unit,
                  _25Hz_channel.channelType == channeltype_t.decimalsigned || _25Hz_channel.channelName.EndsWith("ErrorPos") ? MDF.datatype_t.deci : MDF.datatype_t.value,
                  _25Hz_channel.channelSize == 4 ? MDF.datasize_t.quad : _25Hz_channel.channelSize == 2 ? MDF.datasize_t.word : MDF.datasize_t.@byte,
                  database_isBigEndian ? MDF.endianess_t.big : MDF.endianess_t.little,
                  _25Hz_channel.min,
                  _25Hz_channel.max,
                  conversiontype,
                  _25Hz_channel.channelDescription,
                  _25Hz_channel.channelNotes,
                  _25Hz_channel.gain1,
                  offset1,
                  _25Hz_channel.gain2,
                  offset2);

               // Unlike the other rates, a 25Hz channel whose name ends with ErrorPos is described
               // as deci even when its type is not decimalsigned. This EndsWith overload compares
               // case-sensitively using the current culture.
               logDebugMsg(String.Format("25Hz Channel {0}, data type: {1}, size: {2}, endian: {3}, scaling<G1={4:.00},O1={5},G2={6},O2={7}>",
                  datachannelconfigs[i].name,
                  datachannelconfigs[i].datatype,
                  datachannelconfigs[i].datasize,
                  datachannelconfigs[i].endianess,
                  datachannelconfigs[i].gain1,
                  datachannelconfigs[i].offset1,
                  datachannelconfigs[i].gain2,
                  datachannelconfigs[i].offset2));
            }

            // set up freqgroup config for 25Hz

            freqgroupconfigs[freq25group] = new MDF.freqgroupconfig_t(((exportsize + (int)logframesize - 1) / (int)logframesize) * (int)m_configfile.GetLogFrame25HzSamples(), 0.04, datachannelconfigs);
         }

         // 12Hz block, slot freq12group, interval 0.08 s. Its packets appear in 8 of every 128
         // frames during the export walks.
         if (m_configfile.Get12HzCount() > 0)
         {
            MDF.datachannelconfig_t[] datachannelconfigs = new MDF.datachannelconfig_t[m_configfile.Get12HzCount()];

            for (int i = 0; i < m_configfile.Get12HzCount(); i++)
            {
               // Read by index like the faster rates. The block runs only when Get12HzCount() is
               // above zero.
               CConfigurationFile.channelinfo_t _12Hz_channel = m_configfile.Get12HzChannel(i);
               float offset1;
               float offset2;
               MDF.conversiontype_t conversiontype;

               // zero & one channels are linear, others are rational

               if (_12Hz_channel.gain2 == 0 && _12Hz_channel.offset2 == 1)
               {
                  // Example: gain1 1, offset1 0.5 with the second pair at 0 and 1 gives linear,
                  // because offset1 is not 0.
                  if (_12Hz_channel.gain1 == 1 && _12Hz_channel.offset1 == 0)
                  {
                     conversiontype = MDF.conversiontype_t.onetoone;
                  }

                  else
                  {
                     conversiontype = MDF.conversiontype_t.linear;
                  }
               }

               else
               {
                  conversiontype = MDF.conversiontype_t.rational;
               }

               // if zero flag, adapt offset

               if (_12Hz_channel.zeroflag)
               {
                  if (_12Hz_channel.channelType == channeltype_t.decimalsigned)
                  {
                     // Both offsets use the same truncated zeroconst, so the two terms of a signed
                     // channel shift by the same raw amount.
                     offset1 = _12Hz_channel.offset1 - (Int32)_12Hz_channel.zeroconst * _12Hz_channel.gain1;
                     offset2 = _12Hz_channel.offset2 - (Int32)_12Hz_channel.zeroconst * _12Hz_channel.gain2;
                  }

                  else
                  {
                     // With gain2 0 the subtraction leaves offset2 as configured.
                     offset1 = _12Hz_channel.offset1 - _12Hz_channel.zeroconst * _12Hz_channel.gain1;
                     offset2 = _12Hz_channel.offset2 - _12Hz_channel.zeroconst * _12Hz_channel.gain2;
                  }
               }

               else
               {
                  // Pass-through as at the other rates.
                  offset1 = _12Hz_channel.offset1;
                  offset2 = _12Hz_channel.offset2;
               }

               // define dataconfiguration

               datachannelconfigs[i] = new MDF.datachannelconfig_t(_12Hz_channel.channelName,
                  _12Hz_channel.channelName,
                  _12Hz_channel.unit,
                  _12Hz_channel.channelType == channeltype_t.decimalsigned ? MDF.datatype_t.deci : MDF.datatype_t.value,
                  _12Hz_channel.channelSize == 4 ? MDF.datasize_t.quad : _12Hz_channel.channelSize == 2 ? MDF.datasize_t.word : MDF.datasize_t.@byte,
                  database_isBigEndian ? MDF.endianess_t.big : MDF.endianess_t.little,
                  _12Hz_channel.min,
                  _12Hz_channel.max,
                  conversiontype,
                  _12Hz_channel.channelDescription,
                  _12Hz_channel.channelNotes,
                  _12Hz_channel.gain1,
                  offset1,
                  _12Hz_channel.gain2,
                  offset2);

               // The data type here depends only on channelType, with no name rule.
               logDebugMsg(String.Format("12Hz Channel {0}, data type: {1}, size: {2}, endian: {3}, scaling<G1={4:.00},O1={5},G2={6},O2={7}>",
                  datachannelconfigs[i].name,
                  datachannelconfigs[i].datatype,
                  datachannelconfigs[i].datasize,
                  datachannelconfigs[i].endianess,
                  datachannelconfigs[i].gain1,
                  datachannelconfigs[i].offset1,
                  datachannelconfigs[i].gain2,
                  datachannelconfigs[i].offset2));
            }

            // set up freqgroup config for 12Hz

            freqgroupconfigs[freq12group] = new MDF.freqgroupconfig_t(((exportsize + (int)logframesize - 1) / (int)logframesize) * (int)m_configfile.GetLogFrame12HzSamples(), 0.08, datachannelconfigs);
         }

         // 6Hz block, slot freq6group, interval 0.16 s. Its packets appear in 4 of every 128
         // frames.
         if (m_configfile.Get6HzCount() > 0)
         {
            MDF.datachannelconfig_t[] datachannelconfigs = new MDF.datachannelconfig_t[m_configfile.Get6HzCount()];

            for (int i = 0; i < m_configfile.Get6HzCount(); i++)
            {
               // Channels come from Get6HzChannel in index order.
               CConfigurationFile.channelinfo_t _6Hz_channel = m_configfile.Get6HzChannel(i);
               float offset1;
               float offset2;
               MDF.conversiontype_t conversiontype;

               // zero & one channels are linear, others are rational

               if (_6Hz_channel.gain2 == 0 && _6Hz_channel.offset2 == 1)
               {
                  // Same selection as at every rate: the second pair decides between the linear
                  // forms and rational, and the first pair decides between onetoone and linear.
                  if (_6Hz_channel.gain1 == 1 && _6Hz_channel.offset1 == 0)
                  {
                     conversiontype = MDF.conversiontype_t.onetoone;
                  }

                  else
                  {
                     conversiontype = MDF.conversiontype_t.linear;
                  }
               }

               else
               {
                  conversiontype = MDF.conversiontype_t.rational;
               }

               // if zero flag, adapt offset

               if (_6Hz_channel.zeroflag)
               {
                  if (_6Hz_channel.channelType == channeltype_t.decimalsigned)
                  {
                     // Truncation example: zeroconst 7.9 enters as 7.
                     offset1 = _6Hz_channel.offset1 - (Int32)_6Hz_channel.zeroconst * _6Hz_channel.gain1;
                     offset2 = _6Hz_channel.offset2 - (Int32)_6Hz_channel.zeroconst * _6Hz_channel.gain2;
                  }

                  else
                  {
                     // The other branch keeps zeroconst as a float, so 7.9 stays 7.9.
                     offset1 = _6Hz_channel.offset1 - _6Hz_channel.zeroconst * _6Hz_channel.gain1;
                     offset2 = _6Hz_channel.offset2 - _6Hz_channel.zeroconst * _6Hz_channel.gain2;
                  }
               }

               else
               {
                  // Pass-through of the configured offsets.
                  offset1 = _6Hz_channel.offset1;
                  offset2 = _6Hz_channel.offset2;
               }

               // define dataconfiguration

               datachannelconfigs[i] = new MDF.datachannelconfig_t(_6Hz_channel.channelName,
                  _6Hz_channel.channelName,
                  _6Hz_channel.unit,
                  _6Hz_channel.channelType == channeltype_t.decimalsigned ? MDF.datatype_t.deci : MDF.datatype_t.value,
                  _6Hz_channel.channelSize == 4 ? MDF.datasize_t.quad : _6Hz_channel.channelSize == 2 ? MDF.datasize_t.word : MDF.datasize_t.@byte,
                  database_isBigEndian ? MDF.endianess_t.big : MDF.endianess_t.little,
                  _6Hz_channel.min,
                  _6Hz_channel.max,
                  conversiontype,
                  _6Hz_channel.channelDescription,
                  _6Hz_channel.channelNotes,
                  _6Hz_channel.gain1,
                  offset1,
                  _6Hz_channel.gain2,
                  offset2);

               // One debug line per channel, prefixed with the rate.
               logDebugMsg(String.Format("6Hz Channel {0}, data type: {1}, size: {2}, endian: {3}, scaling<G1={4:.00},O1={5},G2={6},O2={7}>",
                  datachannelconfigs[i].name,
                  datachannelconfigs[i].datatype,
                  datachannelconfigs[i].datasize,
                  datachannelconfigs[i].endianess,
                  datachannelconfigs[i].gain1,
                  datachannelconfigs[i].offset1,
                  datachannelconfigs[i].gain2,
                  datachannelconfigs[i].offset2));
            }

            // set up freqgroup config for 6Hz

            freqgroupconfigs[freq6group] = new MDF.freqgroupconfig_t(((exportsize + (int)logframesize - 1) / (int)logframesize) * (int)m_configfile.GetLogFrame6HzSamples(), 0.16, datachannelconfigs);
         }

         // 3Hz block, slot freq3group, interval 0.32 s. Its packets appear in 2 of every 128
         // frames.
         if (m_configfile.Get3HzCount() > 0)
         {
            MDF.datachannelconfig_t[] datachannelconfigs = new MDF.datachannelconfig_t[m_configfile.Get3HzCount()];

            for (int i = 0; i < m_configfile.Get3HzCount(); i++)
            {
               // Channels come from Get3HzChannel in index order.
               CConfigurationFile.channelinfo_t _3Hz_channel = m_configfile.Get3HzChannel(i);
               float offset1;
               float offset2;
               MDF.conversiontype_t conversiontype;

               // zero & one channels are linear, others are rational

               if (_3Hz_channel.gain2 == 0 && _3Hz_channel.offset2 == 1)
               {
                  // onetoone requires all four values to match: gain1 1, offset1 0, gain2 0 and
                  // offset2 1.
                  if (_3Hz_channel.gain1 == 1 && _3Hz_channel.offset1 == 0)
                  {
                     conversiontype = MDF.conversiontype_t.onetoone;
                  }

                  else
                  {
                     conversiontype = MDF.conversiontype_t.linear;
                  }
               }

               else
               {
                  conversiontype = MDF.conversiontype_t.rational;
               }

               // if zero flag, adapt offset

               if (_3Hz_channel.zeroflag)
               {
                  if (_3Hz_channel.channelType == channeltype_t.decimalsigned)
                  {
                     // Signed channels use the truncated zeroconst for both offsets.
                     offset1 = _3Hz_channel.offset1 - (Int32)_3Hz_channel.zeroconst * _3Hz_channel.gain1;
                     offset2 = _3Hz_channel.offset2 - (Int32)_3Hz_channel.zeroconst * _3Hz_channel.gain2;
                  }

                  else
                  {
                     // Untruncated zeroconst for every other channel type.
                     offset1 = _3Hz_channel.offset1 - _3Hz_channel.zeroconst * _3Hz_channel.gain1;
                     offset2 = _3Hz_channel.offset2 - _3Hz_channel.zeroconst * _3Hz_channel.gain2;
                  }
               }

               else
               {
                  // Offsets unchanged without the zero flag.
                  offset1 = _3Hz_channel.offset1;
                  offset2 = _3Hz_channel.offset2;
               }

               // define dataconfiguration

               datachannelconfigs[i] = new MDF.datachannelconfig_t(_3Hz_channel.channelName,
                  _3Hz_channel.channelName,
                  _3Hz_channel.unit,
                  _3Hz_channel.channelType == channeltype_t.decimalsigned ? MDF.datatype_t.deci : MDF.datatype_t.value,
                  _3Hz_channel.channelSize == 4 ? MDF.datasize_t.quad : _3Hz_channel.channelSize == 2 ? MDF.datasize_t.word : MDF.datasize_t.@byte,
                  database_isBigEndian ? MDF.endianess_t.big : MDF.endianess_t.little,
                  _3Hz_channel.min,
                  _3Hz_channel.max,
                  conversiontype,
                  _3Hz_channel.channelDescription,
                  _3Hz_channel.channelNotes,
                  _3Hz_channel.gain1,
                  offset1,
                  _3Hz_channel.gain2,
                  offset2);

               // Logged before the group entry is created, as at the faster rates.
               logDebugMsg(String.Format("3Hz Channel {0}, data type: {1}, size: {2}, endian: {3}, scaling<G1={4:.00},O1={5},G2={6},O2={7}>",
                  datachannelconfigs[i].name,
                  datachannelconfigs[i].datatype,
                  datachannelconfigs[i].datasize,
                  datachannelconfigs[i].endianess,
                  datachannelconfigs[i].gain1,
                  datachannelconfigs[i].offset1,
                  datachannelconfigs[i].gain2,
                  datachannelconfigs[i].offset2));
            }

            // set up freqgroup config for 3Hz

            freqgroupconfigs[freq3group] = new MDF.freqgroupconfig_t(((exportsize + (int)logframesize - 1) / (int)logframesize) * (int)m_configfile.GetLogFrame3HzSamples(), 0.32, datachannelconfigs);
         }

         // 1Hz block, slot freq1group, which is the last slot of the array, interval 0.64 s. That
         // equals 128 frames of 5 ms, and its packet appears once per 128-frame cycle.
         if (m_configfile.Get1HzCount() > 0)
         {
            MDF.datachannelconfig_t[] datachannelconfigs = new MDF.datachannelconfig_t[m_configfile.Get1HzCount()];

            for (int i = 0; i < m_configfile.Get1HzCount(); i++)
            {
               // Channels come from Get1HzChannel in index order.
               CConfigurationFile.channelinfo_t _1Hz_channel = m_configfile.Get1HzChannel(i);
               float offset1;
               float offset2;
               MDF.conversiontype_t conversiontype;

               // zero & one channels are linear, others are rational

               if (_1Hz_channel.gain2 == 0 && _1Hz_channel.offset2 == 1)
               {
                  // Same conversion-type rules as the faster rates.
                  if (_1Hz_channel.gain1 == 1 && _1Hz_channel.offset1 == 0)
                  {
                     conversiontype = MDF.conversiontype_t.onetoone;
                  }

                  else
                  {
                     conversiontype = MDF.conversiontype_t.linear;
                  }
               }

               else
               {
                  conversiontype = MDF.conversiontype_t.rational;
               }

               // if zero flag, adapt offset

               if (_1Hz_channel.zeroflag)
               {
                  if (_1Hz_channel.channelType == channeltype_t.decimalsigned)
                  {
                     // Signed branch with the truncated zeroconst.
                     offset1 = _1Hz_channel.offset1 - (Int32)_1Hz_channel.zeroconst * _1Hz_channel.gain1;
                     offset2 = _1Hz_channel.offset2 - (Int32)_1Hz_channel.zeroconst * _1Hz_channel.gain2;
                  }

                  else
                  {
                     // Non-signed branch with the float zeroconst.
                     offset1 = _1Hz_channel.offset1 - _1Hz_channel.zeroconst * _1Hz_channel.gain1;
                     offset2 = _1Hz_channel.offset2 - _1Hz_channel.zeroconst * _1Hz_channel.gain2;
                  }
               }

               else
               {
                  // Offsets unchanged without the zero flag.
                  offset1 = _1Hz_channel.offset1;
                  offset2 = _1Hz_channel.offset2;
               }

               // define dataconfiguration

               datachannelconfigs[i] = new MDF.datachannelconfig_t(_1Hz_channel.channelName,
                  _1Hz_channel.channelName,
                  _1Hz_channel.unit,
                  _1Hz_channel.channelType == channeltype_t.decimalsigned ? MDF.datatype_t.deci : MDF.datatype_t.value,
                  _1Hz_channel.channelSize == 4 ? MDF.datasize_t.quad : _1Hz_channel.channelSize == 2 ? MDF.datasize_t.word : MDF.datasize_t.@byte,
                  database_isBigEndian ? MDF.endianess_t.big : MDF.endianess_t.little,
                  _1Hz_channel.min,
                  _1Hz_channel.max,
                  conversiontype,
                  _1Hz_channel.channelDescription,
                  _1Hz_channel.channelNotes,
                  _1Hz_channel.gain1,
                  offset1,
                  _1Hz_channel.gain2,
                  offset2);

               // Last channel log. After this loop every rate with channels has a group entry, and
               // no file has been opened yet.
               logDebugMsg(String.Format("1Hz Channel {0}, data type: {1}, size: {2}, endian: {3}, scaling<G1={4:.00},O1={5},G2={6},O2={7}>",
                  datachannelconfigs[i].name,
                  datachannelconfigs[i].datatype,
                  datachannelconfigs[i].datasize,
                  datachannelconfigs[i].endianess,
                  datachannelconfigs[i].gain1,
                  datachannelconfigs[i].offset1,
                  datachannelconfigs[i].gain2,
                  datachannelconfigs[i].offset2));
            }

            // set up freqgroup config for 1Hz

            freqgroupconfigs[freq1group] = new MDF.freqgroupconfig_t(((exportsize + (int)logframesize - 1) / (int)logframesize) * (int)m_configfile.GetLogFrame1HzSamples(), 0.64, datachannelconfigs);
         }

         // Resets the progress display before a writer is created. The write loops then report
         // only changes from oldprogress, which is also 0, so 0 is not sent a second time from
         // there.
         m_exportjob_create.ReportProgress(0);

         //  export MDF

         if (argexportjobcreate.export == dataexport_t.EXPORT_MDF)
         {
            // Only ApplicationException is caught below. Any other exception leaves DoWork, and
            // BackgroundWorker then reports it to the completed handler as Error instead of a
            // Result.
            try
            {
               // Outer index is the run, inner index the lap within that run. Each run's last
               // value marks where it ends. Values are cumulative milliseconds, since each run's
               // length is taken from the difference to the previous run's last value.
               uint[][] laptimes = argexportjobcreate.laptimetable;

               // Receives the date as day:month:year with colons, the time as hour:minute:second,
               // the local time-zone display name and the group array. The record counts in that
               // array are estimates, replaced by writeRecordCount before close.
               MDF mdffile = new MDF(encoding,
                  argexportjobcreate.path,
                  "ECU Logger v5.4",
                  "PelreRen S.r.l",
                  "",
                  "",
                  String.Format("{0:00}:{1:00}:{2:0000}", argexportjobcreate.day, argexportjobcreate.month, argexportjobcreate.year),
                  String.Format("{0:00}:{1:00}:{2:00}", argexportjobcreate.hour, argexportjobcreate.minute, argexportjobcreate.sec),
                  TimeZoneInfo.Local.DisplayName ?? "",
                  "",
                  freqgroupconfigs);

               // Record numbers per group. Each is passed to writeRecord as the record index and
               // written at the end as that group's final count. They keep counting across runs.
               int counter200Hz = 0;
               int counter100Hz = 0;
               int counter50Hz = 0;
               int counter25Hz = 0;
               int counter12Hz = 0;
               int counter6Hz = 0;
               int counter3Hz = 0;
               int counter1Hz = 0;
               // Last lap time of the previous run. Each run's byte length is estimated from the
               // gap between this value and the current run's last lap time.
               uint previoustime = 0;
               // Time reached when the skip walk hits m_loggeddata_start. It stays 0 when the
               // start is 0. Lap times before it are dropped from the markers.
               uint starttime = 0;
               // Running time axis in milliseconds, advanced once per closed frame by that frame's
               // addtime during both the skip and write walks. Its final value is the end of the
               // marker range.
               uint endtime = 0;
               // Byte offset in m_loggeddata where the current run begins. runoffset is measured
               // from it, so processed + runoffset is the absolute read position.
               int processed = 0;
               // Position in the 128-frame cycle. Its low bits decide which slower packets follow
               // the 200Hz one in a frame.
               int framecount = 0;
               // Bytes already consumed in the current run. Every packet is checked against
               // runsize through this value before it is read.
               int runoffset = 0;
               // Bit set of the groups already handled in the current frame. It lets one loop stop
               // mid-frame and the next loop continue the same frame without handling a group
               // twice.
               int state = 0;
               // Smallest interval of the packets found so far in the current frame. uint.MaxValue
               // means no packet yet, and then endtime is not advanced.
               uint addtime = uint.MaxValue;
               // Byte length of the current run, estimated from lap times and cut at
               // m_loggeddata_end.
               int runsize = 0;

               // here all the processing happens

               int currentrun = 0;

               // Skip walk: covers whole runs while the current run begins before
               // m_loggeddata_start. It ends either by a break, with currentrun still on the run
               // that contains the start, or when the lap table runs out. The break skips
               // currentrun++, so writing resumes in that same run.
               for (; (currentrun < laptimes.Count()) && (processed < m_loggeddata_start); currentrun++)
               {
                  // estimate run size

                  runsize = (int)((ulong)(laptimes[currentrun].Last() - previoustime) * logframesize / logframetime);

                  // The run's byte length is not stored, so runsize above is the lap duration
                  // times the byte rate. Example: last lap 10000 ms, previoustime 0, logframesize
                  // 4096 and logframetime 640 give 10000 × 4096 / 640 = 64000 bytes. The ulong
                  // cast keeps long runs from overflowing before the division. Each run needs at
                  // least one lap, since Last() throws on an empty array, and lap times must rise
                  // from run to run for the uint difference to stay positive.
                  if (processed + runsize > m_loggeddata_end)
                  {
                     // A run that reaches past the export range is shortened here, so no packet is
                     // read beyond m_loggeddata_end.
                     runsize = m_loggeddata_end - processed;
                  }

                  // Bytes past the last full page. When nonzero, the next run begins pagesize −
                  // runalign bytes after this one ends. Example: runsize 64100 and pagesize 512
                  // give 64100 % 512 = 100, so processed moves on by 64512.
                  int runalign = runsize % pagesize;

                  // is laptime supported (>8000ms for 8ms pagesize) ? otherwise timing will be offset on each page

                  logDebugMsg(String.Format("Analyzing run {0}: {1} bytes (alignment: {2} bytes)", currentrun + 1, runsize, runalign));

                  // Builds one debug entry that lists every lap of the run in seconds, separated
                  // by newlines.
                  string laptimelog = "";

                  for (int i = 0; i < laptimes[currentrun].Count(); i++)
                  {
                     laptimelog += String.Format("{0}    lap {1}: {2:0.0} sec", i > 0 ? "\n" : "", (i + 1), laptimes[currentrun][i] / 1000f);
                  }

                  logDebugMsg(laptimelog);

                  // determine add time for EOP which has no timestamp - assume fastest frequency

                  do
                  {
                     // Each new frame offers its 200Hz slot first, since state is 0 at frame
                     // start. The size test comes before the advance, so a packet that would not
                     // fit whole ends this run's walk.
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        // Leaving here keeps this state bit set, but unless the start was reached,
                        // the code after the walk resets state for the next run.
                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        // With no 200Hz channels the size is 0, so nothing is skipped and addtime
                        // is left as it is for this slot.
                        if (m_configfile.Get200HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get200HzSize();

                           // 5 ms is the 200Hz interval, matching the 0.005 s of its group.
                           // addtime only ever drops to the smallest interval seen in the frame.
                           if (addtime > 5)
                           {
                              addtime = 5;
                           }
                        }

                        // stops as soon as the start byte is reached, even mid-frame. state,
                        // framecount, runoffset and addtime are kept, so the write loop
                        // resumes with the next group of this same frame. The packet that reaches
                        // or crosses the start counts as skipped, so output begins at the first
                        // packet boundary at or after m_loggeddata_start.
                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // Odd frames only (1, 3, 5, …), so 64 per 128-frame cycle. The state test
                     // matters when a frame is resumed: a group already handled is not consumed
                     // again.
                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        // An oversized 100Hz packet ends the run's walk even when later, smaller
                        // groups of the frame would still fit.
                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get100HzSize();

                           if (addtime > 10)
                           {
                              addtime = 10;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // (framecount & 3) == 3 holds for frames 3, 7, 11, …, one frame in four. In
                     // such a frame the 200Hz and 100Hz packets come before this one.
                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get50HzSize();

                           if (addtime > 20)
                           {
                              addtime = 20;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // Frames 7, 15, 23, …: one frame in eight, after the three faster packets.
                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get25HzSize();

                           if (addtime > 40)
                           {
                              addtime = 40;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // Frames 15, 31, 47, …: one frame in sixteen.
                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get12HzSize();

                           if (addtime > 80)
                           {
                              addtime = 80;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // Frames 31, 63, 95 and 127. DataFreq6Hz, DataFreq3Hz and DataFreq1Hz are the
                     // state bits of the three slowest groups. Each must differ from the others
                     // and from 1, 2, 4, 8 and 16 for the resume logic to work.
                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get6HzSize();

                           if (addtime > 160)
                           {
                              addtime = 160;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // Frames 63 and 127 only, two per cycle.
                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get3HzSize();

                           if (addtime > 320)
                           {
                              addtime = 320;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // Only frame 127, the last of the cycle, which then holds one packet of every
                     // group with a nonzero size. No start test follows this block: the frame is
                     // closed below and the do-while condition ends the walk.
                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get1HzSize();

                           if (addtime > 640)
                           {
                              addtime = 640;
                           }
                        }
                     }

                     // Example: frame 1 with 200Hz and 100Hz packets leaves addtime at 5, so
                     // endtime grows by 5 ms. Without 200Hz channels, frame 0 adds nothing and
                     // frame 1 adds 10, giving 10 ms per 100Hz packet.
                     if (addtime < uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;
                  }
                  while (processed + runoffset < m_loggeddata_start);

                  // True when the start was reached in this run, at a frame end or mid-frame.
                  if (processed + runoffset >= m_loggeddata_start)
                  {
                     // endtime does not yet include a frame left open by a mid-frame break. The
                     // write loop adds that frame's time when it closes it.
                     starttime = endtime;

                     // Leaves the for loop without currentrun++, so the write loop begins with
                     // this same run and keeps processed, runoffset, framecount, state and
                     // addtime.
                     break;
                  }

                  // Reached only when the start lies beyond this run. The run's last lap time
                  // becomes the base for the next run's length.
                  previoustime = laptimes[currentrun].Last();

                  if (runalign > 0)
                  {
                     // Rounds the next run's start up to a page boundary. The padding bytes are
                     // never read.
                     processed += runsize + pagesize - runalign;
                  }

                  else
                  {
                     processed += runsize;
                  }

                  // A new run starts a fresh frame cycle at offset 0, with no group handled and no
                  // interval found.
                  framecount = 0;
                  runoffset = 0;
                  addtime = uint.MaxValue;
                  state = 0;
               }

               // Write walk over every run not finished by the skip walk. It starts mid-run if the
               // skip walk broke, and does not run at all if the skip walk used up the lap table.
               for (;currentrun < laptimes.Count(); currentrun++)
               {
                  // estimate run size

                  runsize = (int)((ulong)(laptimes[currentrun].Last() - previoustime) * logframesize / logframetime);

                  // For a run resumed from the skip walk, previoustime has not changed, so runsize
                  // comes out the same as there and the kept runoffset still lies inside it.
                  if (processed + runsize > m_loggeddata_end)
                  {
                     runsize = m_loggeddata_end - processed;
                  }

                  // Used only in the debug line. The page rounding at the run end recomputes the
                  // remainder.
                  int runalign = runsize % pagesize;

                  // is laptime supported (>8000ms for 8ms pagesize) ? otherwise timing will be offset on each page

                  logDebugMsg(String.Format("Converting run {0}: {1} bytes (alignment: {2} bytes)", currentrun + 1, runsize, runalign));

                  string laptimelog = "";

                  for (int i = 0; i < laptimes[currentrun].Count(); i++)
                  {
                     laptimelog += String.Format("{0}    lap {1}: {2:0.0} sec", i > 0 ? "\n" : "", (i + 1), laptimes[currentrun][i] / 1000f);
                  }

                  logDebugMsg(laptimelog);

                  // determine add time for EOP which has no timestamp - assume fastest frequency

                  while (true)
                  {
                     // Same frame schedule as the skip walk, but each packet that fits is written
                     // before runoffset moves on. The walk ends at the first packet that does not
                     // fit, even if a smaller packet later in the frame would.
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        // A run whose remaining bytes cannot hold a 200Hz packet ends here with no
                        // partial record.
                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        // A size of 0 writes nothing, so freq200group is used only when packets of
                        // that rate exist.
                        if (m_configfile.Get200HzSize() > 0)
                        {
                           // addtime is lowered before the write, so the timestamp already
                           // includes this frame's interval. With endtime 0, the first 200Hz
                           // record is stamped 5 and the next one 10.
                           if (addtime > 5)
                           {
                              addtime = 5;
                           }

                           // Passes the group slot, the running record number, the timestamp
                           // endtime + addtime and a new array copied by ToArray from just this
                           // packet's bytes.
                           mdffile.writeRecord(freq200group, counter200Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get200HzSize()).ToArray());
                           counter200Hz++;
                           // Advancing only after the write keeps processed + runoffset pointing
                           // at the packet just written during the call.
                           runoffset += (int)m_configfile.Get200HzSize();
                        }
                     }

                     // In a frame that already has a 200Hz packet, addtime is 5 and stays 5, so
                     // both records share the stamp endtime + 5. Without 200Hz channels, this
                     // packet sets the frame's step to 10.
                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           // The comparison never raises addtime, so a slower group cannot
                           // lengthen a frame that already has a faster packet.
                           if (addtime > 10)
                           {
                                addtime = 10;
                           }

                           mdffile.writeRecord(freq100group, counter100Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get100HzSize()).ToArray());
                           counter100Hz++;
                           runoffset += (int)m_configfile.Get100HzSize();
                        }
                     }

                     // In frame 3, the 200Hz, 100Hz and 50Hz records all carry endtime + 5 when
                     // 200Hz channels exist.
                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           if (addtime > 20)
                           {
                              addtime = 20;
                           }

                           // counter50Hz numbers records across all runs, so record numbers keep
                           // rising after a run change.
                           mdffile.writeRecord(freq50group, counter50Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get50HzSize()).ToArray());
                           counter50Hz++;
                           runoffset += (int)m_configfile.Get50HzSize();
                        }
                     }

                     // Frames 7, 15, 23, …. The break on overflow leaves state partly set. The
                     // reset after the loop clears it before the next run.
                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           if (addtime > 40)
                           {
                              addtime = 40;
                           }

                           mdffile.writeRecord(freq25group, counter25Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get25HzSize()).ToArray());
                           counter25Hz++;
                           runoffset += (int)m_configfile.Get25HzSize();
                        }
                     }

                     // Frames 15, 31, 47, …, written after the four faster packets of those
                     // frames.
                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           if (addtime > 80)
                           {
                              addtime = 80;
                           }

                           mdffile.writeRecord(freq12group, counter12Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get12HzSize()).ToArray());
                           counter12Hz++;
                           runoffset += (int)m_configfile.Get12HzSize();
                        }
                     }

                     // Frames 31, 63, 95 and 127, tracked by the DataFreq6Hz bit.
                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           if (addtime > 160)
                           {
                              addtime = 160;
                           }

                           mdffile.writeRecord(freq6group, counter6Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get6HzSize()).ToArray());
                           counter6Hz++;
                           runoffset += (int)m_configfile.Get6HzSize();
                        }
                     }

                     // Frames 63 and 127, tracked by the DataFreq3Hz bit.
                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           if (addtime > 320)
                           {
                              addtime = 320;
                           }

                           mdffile.writeRecord(freq3group, counter3Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get3HzSize()).ToArray());
                           counter3Hz++;
                           runoffset += (int)m_configfile.Get3HzSize();
                        }
                     }

                     // Frame 127 with every group present writes eight records, one per group, all
                     // stamped endtime + 5 when 200Hz has channels.
                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           if (addtime > 640)
                           {
                              addtime = 640;
                           }

                           mdffile.writeRecord(freq1group, counter1Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get1HzSize()).ToArray());
                           counter1Hz++;
                           runoffset += (int)m_configfile.Get1HzSize();
                        }
                     }

                     // A frame with no packets, such as frame 0 without 200Hz channels, leaves
                     // endtime unchanged.
                     if (addtime < uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;

                     // report progress

                     currentprogress = (((processed + runoffset - m_loggeddata_start) >> 7) * 100) / ((m_loggeddata_end - m_loggeddata_start) >> 7);

                     // The percentage above shifts both byte counts right by 7, dividing them by
                     // 128, before multiplying by 100, which keeps the product within int range
                     // for large buffers. Example: start 0, end 1280000 and position 640000 give
                     // 5000 × 100 / 10000 = 50.
                     if (currentprogress != oldprogress)
                     {
                        oldprogress = currentprogress;
                        m_exportjob_create.ReportProgress(oldprogress);
                     }
                  }

                  // Same page rounding as in the skip walk, computed inline. Example: runsize 1000
                  // and pagesize 512 move processed on by 1024.
                  if (runsize % pagesize > 0)
                  {
                     processed += runsize + pagesize - runsize % pagesize;
                  }

                  else
                  {
                     processed += runsize;
                  }

                  // Set after the run is done, so the next run's length is measured from this
                  // run's last lap time.
                  previoustime = laptimes[currentrun].Last();
                  framecount = 0;
                  runoffset = 0;
                  addtime = uint.MaxValue;
                  state = 0;
               }

               // last (or only) run

               if (m_loggeddata_end - processed < pagesize)
               {
                  // Less than one page remains, including the case where page rounding has already
                  // carried processed past m_loggeddata_end. A runsize of 0 leaves no room for a
                  // packet of nonzero size.
                  runsize = 0;
               }

               else
               {
                  // Otherwise the last run stops one page short of the end and is not estimated
                  // from lap times. Example: end 100000, processed 64512 and pagesize 512 give
                  // 34976 bytes.
                  runsize = m_loggeddata_end - processed - pagesize;
               }

               // The second value is the remainder of the last run's size modulo the page size,
               // logged for comparison with the earlier runs.
               logDebugMsg(String.Format("    last lap: {0} bytes (alignment: {1} bytes)", runsize, runsize % pagesize));

               // determine key time if currentrun started before laptimer - mark
               // possibly even at/after the end in which case the whole pre/post
               // ... handling gets a bit fuzzy

               if (processed<m_loggeddata_start)
               {
                  // Reached when every run of the lap table ended before m_loggeddata_start, which
                  // includes an empty lap table. It walks the last run with the same start tests
                  // as the skip walk, from a fresh frame cycle.
                  do
                  {
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get200HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get200HzSize();

                           if (addtime > 5)
                           {
                              addtime = 5;
                           }
                        }

                        // A mid-frame stop here leaves state set, and the write loop below
                        // continues with the rest of this frame.
                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get100HzSize();

                           if (addtime > 10)
                           {
                              addtime = 10;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get50HzSize();

                           if (addtime > 20)
                           {
                              addtime = 20;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get25HzSize();

                           if (addtime > 40)
                           {
                              addtime = 40;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get12HzSize();

                           if (addtime > 80)
                           {
                              addtime = 80;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get6HzSize();

                           if (addtime > 160)
                           {
                              addtime = 160;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get3HzSize();

                           if (addtime > 320)
                           {
                              addtime = 320;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // As in the skip walk, the 1Hz slot has no start test. Reaching the start
                     // with it closes the frame first.
                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get1HzSize();

                           if (addtime > 640)
                           {
                              addtime = 640;
                           }
                        }
                     }

                     if (addtime<uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;
                  }
                  while (processed + runoffset < m_loggeddata_start);

                  // If the walk ran out of bytes before reaching the start, processed moves on by
                  // runsize while runoffset keeps its value.
                  if (processed + runoffset < m_loggeddata_start)
                  {
                     processed += runsize;
                  }

                  // Set whether or not the start was reached inside this run.
                  starttime = endtime;
               }
               
               // Writes the last run with the same frame logic as the per-run write walk. It
               // resumes any frame left open by the walk above and ends at the first packet that
               // would not fit in runsize.
               while (true)
               {
                  if ((state & 1) == 0)
                  {
                     state |= 1;

                     if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                     {
                        break;
                     }

                     // Record numbers continue from the per-run loop, since the counters were
                     // never reset.
                     if (m_configfile.Get200HzSize() > 0)
                     {
                        if (addtime > 5)
                        {
                           addtime = 5;
                        }

                        // Same timestamp rule: endtime plus the frame's smallest interval so far,
                        // which is 5 whenever a 200Hz packet is present.
                        mdffile.writeRecord(freq200group, counter200Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get200HzSize()).ToArray());
                        counter200Hz++;
                        runoffset += (int)m_configfile.Get200HzSize();
                     }
                  }

                  if ((framecount & 1) == 1 && (state & 2) == 0)
                  {
                     state |= 2;

                     if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get100HzSize() > 0)
                     {
                        if (addtime > 10)
                        {
                           addtime = 10;
                        }

                        mdffile.writeRecord(freq100group, counter100Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get100HzSize()).ToArray());
                        counter100Hz++;
                        runoffset += (int)m_configfile.Get100HzSize();
                     }
                  }

                  if ((framecount & 3) == 3 && (state & 4) == 0)
                  {
                     state |= 4;

                     if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get50HzSize() > 0)
                     {
                        if (addtime > 20)
                        {
                           addtime = 20;
                        }

                        mdffile.writeRecord(freq50group, counter50Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get50HzSize()).ToArray());
                        counter50Hz++;
                        runoffset += (int)m_configfile.Get50HzSize();
                     }
                  }

                  if ((framecount & 7) == 7 && (state & 8) == 0)
                  {
                     state |= 8;

                     if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get25HzSize() > 0)
                     {
                        if (addtime > 40)
                        {
                           addtime = 40;
                        }

                        mdffile.writeRecord(freq25group, counter25Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get25HzSize()).ToArray());
                        counter25Hz++;
                        runoffset += (int)m_configfile.Get25HzSize();
                     }
                  }

                  if ((framecount & 15) == 15 && (state & 16) == 0)
                  {
                     state |= 16;

                     if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get12HzSize() > 0)
                     {
                        if (addtime > 80)
                        {
                           addtime = 80;
                        }

                        mdffile.writeRecord(freq12group, counter12Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get12HzSize()).ToArray());
                        counter12Hz++;
                        runoffset += (int)m_configfile.Get12HzSize();
                     }
                  }

                  if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                  {
                     state |= DataFreq6Hz;

                     if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get6HzSize() > 0)
                     {
                        if (addtime > 160)
                        {
                           addtime = 160;
                        }

                        mdffile.writeRecord(freq6group, counter6Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get6HzSize()).ToArray());
                        counter6Hz++;
                        runoffset += (int)m_configfile.Get6HzSize();
                     }
                  }

                  if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                  {
                     state |= DataFreq3Hz;

                     if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get3HzSize() > 0)
                     {
                        if (addtime > 320)
                        {
                           addtime = 320;
                        }

                        mdffile.writeRecord(freq3group, counter3Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get3HzSize()).ToArray());
                        counter3Hz++;
                        runoffset += (int)m_configfile.Get3HzSize();
                     }
                  }

                  // Frame 127 only. Its packet is the last one of the 128-frame cycle.
                  if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                  {
                     state |= DataFreq1Hz;

                     if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get1HzSize() > 0)
                     {
                        if (addtime > 640)
                        {
                           addtime = 640;
                        }

                        mdffile.writeRecord(freq1group, counter1Hz, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get1HzSize()).ToArray());
                        counter1Hz++;
                        runoffset += (int)m_configfile.Get1HzSize();
                     }
                  }

                  // endtime ends at the time of the last closed frame. The marker range below runs
                  // up to this value.
                  if (addtime < uint.MaxValue)
                  {
                     endtime += addtime;
                  }

                  // next frame

                  framecount = (framecount + 1) & 127;

                  // reset addtime to max

                  addtime = uint.MaxValue;

                  // reset state

                  state = 0;

                  // report progress

                  currentprogress = (((processed + runoffset - m_loggeddata_start) >> 7) * 100) / ((m_loggeddata_end - m_loggeddata_start) >> 7);

                  // Progress is still measured from m_loggeddata_start. Reaching the end of the
                  // last run gives a value near 100, and 100 is sent explicitly afterwards.
                  if (currentprogress != oldprogress)
                  {
                     oldprogress = currentprogress;
                     m_exportjob_create.ReportProgress(oldprogress);
                  }
               }

               // No page rounding here. processed marks where the last run's range stops and is
               // used only in the closing log line.
               processed += runsize;

               // setup triggers

               int numberofmarkers = 0;

               // Two passes over all laps: the first counts laps within starttime to endtime
               // inclusive to size the array, and the second fills it in the same order.
               for (int i = 0; i < laptimes.Count(); i++)
               {
                  for (int j = 0; j < laptimes[i].Count(); j++)
                  {
                     // Both ends are inclusive, so a lap exactly at starttime or at endtime
                     // becomes a marker.
                     if (laptimes[i][j] >= starttime && laptimes[i][j] <= endtime)
                     {
                        numberofmarkers++;
                     }
                  }
               }

               // Length equals the count above. An empty array is passed when no lap falls in
               // range.
               var markerconfigs = new MDF.markerconfig_t[numberofmarkers];

               // Next free slot in markerconfigs. Its final value equals numberofmarkers because
               // both passes use the same test.
               int currentindex = 0;

               for (int i = 0; i < laptimes.Count(); i++)
               {
                  for (int j = 0; j < laptimes[i].Count(); j++)
                  {
                     if (laptimes[i][j] >= starttime && laptimes[i][j] <= endtime)
                     {
                        // The marker time is the lap time in seconds, not shifted by starttime,
                        // and the marker is named with one-based run and lap numbers. Example: the
                        // second lap of the first run at 65400 ms becomes 'run 1 lap 2' at 65.4.
                        markerconfigs[currentindex] = new MDF.markerconfig_t(String.Format("run {0} lap {1}",i+1,j+1), laptimes[i][j] / 1000.0);
                        currentindex++;
                        logDebugMsg(String.Format("marker added: {0:0.0} sec (total log duration: {1:0.0} sec)",laptimes[i][j] / 1000.0, endtime / 1000.0));
                     }

                     else
                     {
                        // Laps outside the range are only logged.
                        logDebugMsg(String.Format("marker out of range: {0:0.0} sec (total log duration: {1:0.0} sec)", laptimes[i][j] / 1000.0, endtime / 1000.0));
                     }
                  }
               }

               // Markers are written after all records and before the record counts are updated.
               mdffile.writeTriggers(markerconfigs);

               // Replaces each group's estimated record count with the number actually written.
               // The test uses the channel count, so only groups that own a slot in
               // freqgroupconfigs are touched.
               if (m_configfile.Get200HzCount()>0)
               {
                  mdffile.writeRecordCount(freq200group, counter200Hz);
                  logDebugMsg(String.Format("200Hz record count set to: {0}",counter200Hz));
               }

               if (m_configfile.Get100HzCount() > 0)
               {
                  mdffile.writeRecordCount(freq100group, counter100Hz);
                  logDebugMsg(String.Format("100Hz record count set to: {0}", counter100Hz));
               }

               if (m_configfile.Get50HzCount() > 0)
               {
                  mdffile.writeRecordCount(freq50group, counter50Hz);
                  logDebugMsg(String.Format("50Hz record count set to: {0}", counter50Hz));
               }

               if (m_configfile.Get25HzCount() > 0)
               {
                  mdffile.writeRecordCount(freq25group, counter25Hz);
                  logDebugMsg(String.Format("25Hz record count set to: {0}", counter25Hz));
               }

               if (m_configfile.Get12HzCount() > 0)
               {
                  mdffile.writeRecordCount(freq12group, counter12Hz);
                  logDebugMsg(String.Format("12Hz record count set to: {0}", counter12Hz));
               }

               if (m_configfile.Get6HzCount() > 0)
               {
                  mdffile.writeRecordCount(freq6group, counter6Hz);
                  logDebugMsg(String.Format("6Hz record count set to: {0}", counter6Hz));
               }

               if (m_configfile.Get3HzCount() > 0)
               {
                  mdffile.writeRecordCount(freq3group, counter3Hz);
                  logDebugMsg(String.Format("3Hz record count set to: {0}", counter3Hz));
               }

               // The 1Hz count, like the others, can be 0 when the export ended before frame 127
               // was reached.
               if (m_configfile.Get1HzCount() > 0)
               {
                  mdffile.writeRecordCount(freq1group, counter1Hz);
                  logDebugMsg(String.Format("1Hz record count set to: {0}", counter1Hz));
               }

               // processed here is measured from the buffer start, not from m_loggeddata_start, so
               // it can differ from exportsize.
               logDebugMsg(String.Format("MDF - processed {0} / {1} bytes", processed, exportsize));
               // Sent explicitly, since the last computed percentage may stop short of 100.
               m_exportjob_create.ReportProgress(100);

               // Reached only when nothing above threw. The markers and final counts are written
               // before this call.
               mdffile.close();
               logDebugMsg("MDF - created succesfully, saved to: " + argexportjobcreate.path);
            }

            catch (ApplicationException ex)
            {
               // The exception message becomes the DoWork result below.
               exporterror = ex.Message;
               logDebugMsg("Error creating MDF " + Path.GetFileName(argexportjobcreate.path) + ": " + ex.Message);
            }
         }

         //  export 2D

         else if (argexportjobcreate.export == dataexport_t.EXPORT_2D)
         {
            // 2D branch. It uses the same run and frame walks as MDF, but records carry no
            // timestamp or record number, and markers are relative to starttime.
            try
            {
               // Same run-by-lap table as in the MDF branch. The whole table is also handed to the
               // writer.
               uint[][] laptimes = argexportjobcreate.laptimetable;

               // Receives the date as day.month.year and the time as hour:minute, plus the ECU
               // info text, the full lap table and the same group array as the other exporters.
               _2D twodfile = new _2D(encoding,
                  argexportjobcreate.path,
                  200,
                  String.Format("{0:00}.{1:00}.{2:0000}", argexportjobcreate.day, argexportjobcreate.month, argexportjobcreate.year),
                  String.Format("{0:00}:{1:00}", argexportjobcreate.hour, argexportjobcreate.minute),
                  argexportjobcreate.ecuinfo,
                  "",
                  laptimes,
                  freqgroupconfigs);

               // In this branch the counters only detect each group's first record. They are
               // incremented but never passed to the writer.
               int counter200Hz = 0;
               int counter100Hz = 0;
               int counter50Hz = 0;
               int counter25Hz = 0;
               int counter12Hz = 0;
               int counter6Hz = 0;
               int counter3Hz = 0;
               int counter1Hz = 0;
               uint previoustime = 0;
               // Subtracted from each marker time below, so 2D markers are relative to the time at
               // the start byte.
               uint starttime = 0;
               // Same running time axis as in MDF. Here it only sets the marker range and is
               // handed to writeTriggers.
               uint endtime = 0;
               int processed = 0;
               int framecount = 0;
               int runoffset = 0;
               int state = 0;
               uint addtime = uint.MaxValue;
               int runsize = 0;

               // here all the processing happens

               int currentrun = 0;

               // Skip walk matching the MDF one. It only advances runoffset and endtime, can stop
               // mid-frame once m_loggeddata_start is reached, and breaks without currentrun++ so
               // writing resumes in that run.
               for (; (currentrun < laptimes.Count()) && (processed < m_loggeddata_start); currentrun++)
               {
                  // estimate run size

                  runsize = (int)((ulong)(laptimes[currentrun].Last() - previoustime) * logframesize / logframetime);

                  // The estimate is shortened at m_loggeddata_end, as in the MDF branch.
                  if (processed + runsize > m_loggeddata_end)
                  {
                     runsize = m_loggeddata_end - processed;
                  }

                  int runalign = runsize % pagesize;

                  // is laptime supported (>8000ms for 8ms pagesize) ? otherwise timing will be offset on each page

                  logDebugMsg(String.Format("Analyzing run {0}: {1} bytes (alignment: {2} bytes)", currentrun + 1, runsize, runalign));

                  string laptimelog = "";

                  for (int i = 0; i < laptimes[currentrun].Count(); i++)
                  {
                     laptimelog += String.Format("{0}    lap {1}: {2:0.0} sec", i > 0 ? "\n" : "", (i + 1), laptimes[currentrun][i] / 1000f);
                  }

                  logDebugMsg(laptimelog);

                  // determine add time for EOP which has no timestamp - assume fastest frequency

                  do
                  {
                     // 200Hz slot, offered at the start of every frame. A packet that would
                     // overrun runsize ends this run's walk.
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get200HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get200HzSize();

                           if (addtime > 5)
                           {
                              addtime = 5;
                           }
                        }

                        // Stopping here with the 200Hz bit set means the write walk starts this
                        // frame at the 100Hz slot, if the frame has one.
                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get100HzSize();

                           if (addtime > 10)
                           {
                              addtime = 10;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get50HzSize();

                           if (addtime > 20)
                           {
                              addtime = 20;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get25HzSize();

                           if (addtime > 40)
                           {
                              addtime = 40;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get12HzSize();

                           if (addtime > 80)
                           {
                              addtime = 80;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get6HzSize();

                           if (addtime > 160)
                           {
                              addtime = 160;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get3HzSize();

                           if (addtime > 320)
                           {
                              addtime = 320;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     // Frame 127 only. Like the MDF walk, it is not followed by a start test.
                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get1HzSize();

                           if (addtime > 640)
                           {
                              addtime = 640;
                           }
                        }
                     }

                     if (addtime < uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;
                  }
                  while (processed + runoffset < m_loggeddata_start);

                  // Start reached inside this run. starttime takes the time before the open frame,
                  // if any.
                  if (processed + runoffset >= m_loggeddata_start)
                  {
                     starttime = endtime;

                     break;
                  }

                  // The start lies beyond this run, so its last lap time becomes the base for the
                  // next estimate.
                  previoustime = laptimes[currentrun].Last();

                  if (runalign > 0)
                  {
                     processed += runsize + pagesize - runalign;
                  }

                  else
                  {
                     processed += runsize;
                  }

                  framecount = 0;
                  runoffset = 0;
                  addtime = uint.MaxValue;
                  state = 0;
               }

               // Write walk for the remaining runs, continuing a frame left open by the skip walk.
               for (; currentrun < laptimes.Count(); currentrun++)
               {
                  // estimate run size

                  runsize = (int)((ulong)(laptimes[currentrun].Last() - previoustime) * logframesize / logframetime);

                  // For the resumed run this gives the same runsize as in the skip walk, since
                  // previoustime has not changed.
                  if (processed + runsize > m_loggeddata_end)
                  {
                     runsize = m_loggeddata_end - processed;
                  }

                  int runalign = runsize % pagesize;

                  // is laptime supported (>8000ms for 8ms pagesize) ? otherwise timing will be offset on each page

                  logDebugMsg(String.Format("Converting run {0}: {1} bytes (alignment: {2} bytes)", currentrun + 1, runsize, runalign));

                  string laptimelog = "";

                  for (int i = 0; i < laptimes[currentrun].Count(); i++)
                  {
                     laptimelog += String.Format("{0}    lap {1}: {2:0.0} sec", i > 0 ? "\n" : "", (i + 1), laptimes[currentrun][i] / 1000f);
                  }

                  logDebugMsg(laptimelog);

                  // the first record of each group is written twice

                  while (true)
                  {
                     // Every frame starts here. The state bit stays set only within the frame.
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        // As in MDF, a size of 0 writes nothing for this rate.
                        if (m_configfile.Get200HzSize() > 0)
                        {
                           // counter200Hz counts from 0 across all runs, so the extra copy is made
                           // only for the very first 200Hz packet of the export, not once per run.
                           if (counter200Hz == 0)
                           {
                              twodfile.writeRecord(freq200group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get200HzSize()).ToArray(), database_isBigEndian);
                           }

                           // Written for every packet, with the endianness flag passed alongside.
                           // Together with the write above, the first packet goes out twice in a
                           // row from the same bytes.
                           twodfile.writeRecord(freq200group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get200HzSize()).ToArray(), database_isBigEndian);
                           counter200Hz++;
                           runoffset += (int)m_configfile.Get200HzSize();

                           // Unlike MDF, addtime is lowered after the write, because writeRecord
                           // takes no timestamp. Only the growth of endtime depends on it.
                           if (addtime > 5)
                           {
                              addtime = 5;
                           }
                        }
                     }

                     // Odd frames only, duplicated once at the first 100Hz record.
                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           // Zero only until the first 100Hz packet has been written.
                           if (counter100Hz == 0)
                           {
                              twodfile.writeRecord(freq100group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get100HzSize()).ToArray(), database_isBigEndian);
                           }

                           twodfile.writeRecord(freq100group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get100HzSize()).ToArray(), database_isBigEndian);
                           counter100Hz++;
                           runoffset += (int)m_configfile.Get100HzSize();

                           if (addtime > 10)
                           {
                              addtime = 10;
                           }
                        }
                     }

                     // Frames 3, 7, 11, …, with the first 50Hz packet sent twice.
                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           if (counter50Hz == 0)
                           {
                              twodfile.writeRecord(freq50group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get50HzSize()).ToArray(), database_isBigEndian);
                           }

                           twodfile.writeRecord(freq50group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get50HzSize()).ToArray(), database_isBigEndian);
                           counter50Hz++;
                           runoffset += (int)m_configfile.Get50HzSize();

                           if (addtime > 20)
                           {
                              addtime = 20;
                           }
                        }
                     }

                     // Frames 7, 15, 23, ….
                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           if (counter25Hz == 0)
                           {
                              twodfile.writeRecord(freq25group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get25HzSize()).ToArray(), database_isBigEndian);
                           }

                           twodfile.writeRecord(freq25group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get25HzSize()).ToArray(), database_isBigEndian);
                           counter25Hz++;
                           runoffset += (int)m_configfile.Get25HzSize();

                           if (addtime > 40)
                           {
                              addtime = 40;
                           }
                        }
                     }

                     // Frames 15, 31, 47, ….
                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           if (counter12Hz == 0)
                           {
                              twodfile.writeRecord(freq12group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get12HzSize()).ToArray(), database_isBigEndian);
                           }

                           twodfile.writeRecord(freq12group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get12HzSize()).ToArray(), database_isBigEndian);
                           counter12Hz++;
                           runoffset += (int)m_configfile.Get12HzSize();

                           if (addtime > 80)
                           {
                              addtime = 80;
                           }
                        }
                     }

                     // Frames 31, 63, 95 and 127.
                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           if (counter6Hz == 0)
                           {
                              twodfile.writeRecord(freq6group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get6HzSize()).ToArray(), database_isBigEndian);
                           }

                           twodfile.writeRecord(freq6group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get6HzSize()).ToArray(), database_isBigEndian);
                           counter6Hz++;
                           runoffset += (int)m_configfile.Get6HzSize();

                           if (addtime > 160)
                           {
                              addtime = 160;
                           }
                        }
                     }

                     // Frames 63 and 127.
                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           if (counter3Hz == 0)
                           {
                              twodfile.writeRecord(freq3group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get3HzSize()).ToArray(), database_isBigEndian);
                           }

                           twodfile.writeRecord(freq3group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get3HzSize()).ToArray(), database_isBigEndian);
                           counter3Hz++;
                           runoffset += (int)m_configfile.Get3HzSize();

                           if (addtime > 320)
                           {
                              addtime = 320;
                           }
                        }
                     }

                     // Frame 127 only. An export that ends before this frame writes no 1Hz record
                     // and skips its duplication.
                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           if (counter1Hz == 0)
                           {
                              twodfile.writeRecord(freq1group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get1HzSize()).ToArray(), database_isBigEndian);
                           }

                           twodfile.writeRecord(freq1group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get1HzSize()).ToArray(), database_isBigEndian);
                           counter1Hz++;
                           runoffset += (int)m_configfile.Get1HzSize();

                           if (addtime > 640)
                           {
                              addtime = 640;
                           }
                        }
                     }

                     // endtime grows by the frame's smallest interval even though the records
                     // carry no time. It bounds the markers and goes to writeTriggers.
                     if (addtime < uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;

                     // report progress

                     currentprogress = (((processed + runoffset - m_loggeddata_start) >> 7) * 100) / ((m_loggeddata_end - m_loggeddata_start) >> 7);

                     // Same percentage formula as in MDF, with events sent only on change.
                     if (currentprogress != oldprogress)
                     {
                        oldprogress = currentprogress;
                        m_exportjob_create.ReportProgress(oldprogress);
                     }
                  }

                  // Rounds the next run's start up to a page boundary, as in the skip walk.
                  if (runsize % pagesize > 0)
                  {
                     processed += runsize + pagesize - runsize % pagesize;
                  }

                  else
                  {
                     processed += runsize;
                  }

                  // Taken after the run is written, as the base for the next run's length.
                  previoustime = laptimes[currentrun].Last();
                  framecount = 0;
                  runoffset = 0;
                  addtime = uint.MaxValue;
                  state = 0;
               }

               // last (or only) run

               if (m_loggeddata_end - processed < pagesize)
               {
                  // Less than a page left, or processed already past the end: no room for any
                  // packet.
                  runsize = 0;
               }

               else
               {
                  // Stops one page before m_loggeddata_end, as in the MDF branch.
                  runsize = m_loggeddata_end - processed - pagesize;
               }

               logDebugMsg(String.Format("    last lap: {0} bytes (alignment: {1} bytes)", runsize, runsize % pagesize));

               // determine key time if currentrun started before laptimer - mark
               // possibly even at/after the end in which case the whole pre/post
               // ... handling gets a bit fuzzy

               if (processed < m_loggeddata_start)
               {
                  // Reached when every lap-table run ended before the start. It walks the last run
                  // up to the start byte, as in the MDF branch.
                  do
                  {
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get200HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get200HzSize();

                           if (addtime > 5)
                           {
                              addtime = 5;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get100HzSize();

                           if (addtime > 10)
                           {
                              addtime = 10;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get50HzSize();

                           if (addtime > 20)
                           {
                              addtime = 20;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get25HzSize();

                           if (addtime > 40)
                           {
                              addtime = 40;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get12HzSize();

                           if (addtime > 80)
                           {
                              addtime = 80;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get6HzSize();

                           if (addtime > 160)
                           {
                              addtime = 160;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get3HzSize();

                           if (addtime > 320)
                           {
                              addtime = 320;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get1HzSize();

                           if (addtime > 640)
                           {
                              addtime = 640;
                           }
                        }
                     }

                     if (addtime < uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;
                  }
                  while (processed + runoffset < m_loggeddata_start);

                  // Moves processed on only if the start was not reached within the last run.
                  if (processed + runoffset < m_loggeddata_start)
                  {
                     processed += runsize;
                  }

                  // Set here even when the walk ran out of bytes first.
                  starttime = endtime;
               }

               // Writes the last run. The duplication test uses the counters carried over from the
               // per-run loop, so a group gets its extra copy here only if it had no record
               // before.
               while (true)
               {
                  if ((state & 1) == 0)
                  {
                     state |= 1;

                     if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get200HzSize() > 0)
                     {
                        // Zero only if no 200Hz record was written in any earlier run.
                        if (counter200Hz == 0)
                        {
                           twodfile.writeRecord(freq200group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get200HzSize()).ToArray(), database_isBigEndian);
                        }

                        // Same write as in the per-run loop. The bytes come from processed +
                        // runoffset inside the last run.
                        twodfile.writeRecord(freq200group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get200HzSize()).ToArray(), database_isBigEndian);
                        counter200Hz++;
                        runoffset += (int)m_configfile.Get200HzSize();

                        if (addtime > 5)
                        {
                           addtime = 5;
                        }
                     }
                  }

                  if ((framecount & 1) == 1 && (state & 2) == 0)
                  {
                     state |= 2;

                     if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get100HzSize() > 0)
                     {
                        if (counter100Hz == 0)
                        {
                           twodfile.writeRecord(freq100group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get100HzSize()).ToArray(), database_isBigEndian);
                        }

                        twodfile.writeRecord(freq100group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get100HzSize()).ToArray(), database_isBigEndian);
                        counter100Hz++;
                        runoffset += (int)m_configfile.Get100HzSize();

                        if (addtime > 10)
                        {
                           addtime = 10;
                        }
                     }
                  }

                  if ((framecount & 3) == 3 && (state & 4) == 0)
                  {
                     state |= 4;

                     if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get50HzSize() > 0)
                     {
                        if (counter50Hz == 0)
                        {
                           twodfile.writeRecord(freq50group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get50HzSize()).ToArray(), database_isBigEndian);
                        }

                        twodfile.writeRecord(freq50group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get50HzSize()).ToArray(), database_isBigEndian);
                        counter50Hz++;
                        runoffset += (int)m_configfile.Get50HzSize();

                        if (addtime > 20)
                        {
                           addtime = 20;
                        }
                     }
                  }

                  if ((framecount & 7) == 7 && (state & 8) == 0)
                  {
                     state |= 8;

                     if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get25HzSize() > 0)
                     {
                        if (counter25Hz == 0)
                        {
                           twodfile.writeRecord(freq25group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get25HzSize()).ToArray(), database_isBigEndian);
                        }

                        twodfile.writeRecord(freq25group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get25HzSize()).ToArray(), database_isBigEndian);
                        counter25Hz++;
                        runoffset += (int)m_configfile.Get25HzSize();

                        if (addtime > 40)
                        {
                           addtime = 40;
                        }
                     }
                  }

                  if ((framecount & 15) == 15 && (state & 16) == 0)
                  {
                     state |= 16;

                     if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get12HzSize() > 0)
                     {
                        if (counter12Hz == 0)
                        {
                           twodfile.writeRecord(freq12group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get12HzSize()).ToArray(), database_isBigEndian);
                        }

                        twodfile.writeRecord(freq12group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get12HzSize()).ToArray(), database_isBigEndian);
                        counter12Hz++;
                        runoffset += (int)m_configfile.Get12HzSize();

                        if (addtime > 80)
                        {
                           addtime = 80;
                        }
                     }
                  }

                  if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                  {
                     state |= DataFreq6Hz;

                     if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get6HzSize() > 0)
                     {
                        if (counter6Hz == 0)
                        {
                           twodfile.writeRecord(freq6group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get6HzSize()).ToArray(), database_isBigEndian);
                        }

                        twodfile.writeRecord(freq6group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get6HzSize()).ToArray(), database_isBigEndian);
                        counter6Hz++;
                        runoffset += (int)m_configfile.Get6HzSize();

                        if (addtime > 160)
                        {
                           addtime = 160;
                        }
                     }
                  }

                  if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                  {
                     state |= DataFreq3Hz;

                     if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get3HzSize() > 0)
                     {
                        if (counter3Hz == 0)
                        {
                           twodfile.writeRecord(freq3group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get3HzSize()).ToArray(), database_isBigEndian);
                        }

                        twodfile.writeRecord(freq3group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get3HzSize()).ToArray(), database_isBigEndian);
                        counter3Hz++;
                        runoffset += (int)m_configfile.Get3HzSize();

                        if (addtime > 320)
                        {
                           addtime = 320;
                        }
                     }
                  }

                  // Frame 127 only, the last slot of the frame.
                  if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                  {
                     state |= DataFreq1Hz;

                     if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get1HzSize() > 0)
                     {
                        if (counter1Hz == 0)
                        {
                           twodfile.writeRecord(freq1group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get1HzSize()).ToArray(), database_isBigEndian);
                        }

                        twodfile.writeRecord(freq1group, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get1HzSize()).ToArray(), database_isBigEndian);
                        counter1Hz++;
                        runoffset += (int)m_configfile.Get1HzSize();

                        if (addtime > 640)
                        {
                           addtime = 640;
                        }
                     }
                  }

                  // The final endtime is the upper bound of the marker range below.
                  if (addtime < uint.MaxValue)
                  {
                     endtime += addtime;
                  }

                  // next frame

                  framecount = (framecount + 1) & 127;

                  // reset addtime to max

                  addtime = uint.MaxValue;

                  // reset state

                  state = 0;

                  // report progress

                  currentprogress = (((processed + runoffset - m_loggeddata_start) >> 7) * 100) / ((m_loggeddata_end - m_loggeddata_start) >> 7);

                  if (currentprogress != oldprogress)
                  {
                     oldprogress = currentprogress;
                     m_exportjob_create.ReportProgress(oldprogress);
                  }
               }

               // Adds the last run's size without rounding, for the closing log line.
               processed += runsize;

               // setup triggers

               int numberofmarkers = 0;

               // First pass counts the laps that fall between starttime and endtime, inclusive.
               for (int i = 0; i < laptimes.Count(); i++)
               {
                  for (int j = 0; j < laptimes[i].Count(); j++)
                  {
                     if (laptimes[i][j] >= starttime && laptimes[i][j] <= endtime)
                     {
                        numberofmarkers++;
                     }
                  }
               }

               // Holds marker times in milliseconds relative to starttime.
               var markertimes = new uint[numberofmarkers];

               int currentindex = 0;

               for (int i = 0; i < laptimes.Count(); i++)
               {
                  for (int j = 0; j < laptimes[i].Count(); j++)
                  {
                     if (laptimes[i][j] >= starttime && laptimes[i][j] <= endtime)
                     {
                        // Example: starttime 12000 and a lap at 65400 give 53400. The range test
                        // excludes laps before starttime, so the uint subtraction never goes below
                        // zero.
                        markertimes[currentindex] = laptimes[i][j] - starttime;
                        currentindex++;
                        // The log shows the absolute lap time, while the stored marker is
                        // relative.
                        logDebugMsg(String.Format("marker added: {0:0.0} sec (total log duration: {1:0.0} sec)", laptimes[i][j] / 1000.0, endtime / 1000.0));
                     }

                     else
                     {
                        logDebugMsg(String.Format("marker out of range: {0:0.0} sec (total log duration: {1:0.0} sec)", laptimes[i][j] / 1000.0, endtime / 1000.0));
                     }
                  }
               }

               // The markers go to the writer together with endtime, the time reached at the last
               // closed frame.
               twodfile.writeTriggers(markertimes, endtime);

               logDebugMsg(String.Format("2D - processed {0} / {1} bytes", processed, exportsize));
               // Sent explicitly, since the loops report only the percentages they reach.
               m_exportjob_create.ReportProgress(100);

               // Reached only when nothing above threw.
               twodfile.close();
               logDebugMsg("2D - created succesfully, saved to: " + argexportjobcreate.path);
            }

            catch (ApplicationException ex)
            {
               // The exception message becomes the DoWork result.
               exporterror = ex.Message;
               logDebugMsg("Error creating 2D " + Path.GetFileName(argexportjobcreate.path) + ": " + ex.Message);
            }
         }

         //  export CSV

         else
         {
            // CSV branch. It uses no record counters, no start time and no markers, and its skip
            // walk differs from the other two.
            try
            {
               uint[][] laptimes = argexportjobcreate.laptimetable;

               // A fixed en-US culture is built here and passed to the writer in place of the
               // thread's current culture.
               CultureInfo cultureinfo = new CultureInfo("en-US");
               // Takes the same group array as the other exporters.
               CSV csvfile = new CSV(encoding, cultureinfo, argexportjobcreate.path, freqgroupconfigs);

               // Lap times are used here only for run lengths and debug output.
               uint previoustime = 0;
               // Running time axis. Each record is stamped with endtime plus the frame's smallest
               // interval so far.
               uint endtime = 0;
               int processed = 0;
               int framecount = 0;
               int runoffset = 0;
               int state = 0;
               uint addtime = uint.MaxValue;
               int runsize = 0;

               // here all the processing happens

               int currentrun = 0;

               // Skip walk over runs that start before m_loggeddata_start. As elsewhere, its break
               // keeps currentrun on the run that holds the start.
               for (; (currentrun < laptimes.Count()) && (processed < m_loggeddata_start); currentrun++)
               {
                  // estimate run size

                  runsize = (int)((ulong)(laptimes[currentrun].Last() - previoustime) * logframesize / logframetime);

                  if (processed + runsize > m_loggeddata_end)
                  {
                     runsize = m_loggeddata_end - processed;
                  }

                  int runalign = runsize % pagesize;

                  // is laptime supported (>8000ms for 8ms pagesize) ? otherwise timing will be offset on each page

                  logDebugMsg(String.Format("Analyzing run {0}: {1} bytes (alignment: {2} bytes)", currentrun + 1, runsize, runalign));

                  string laptimelog = "";

                  for (int i = 0; i < laptimes[currentrun].Count(); i++)
                  {
                     laptimelog += String.Format("{0}    lap {1}: {2:0.0} sec",i>0?"\n":"",(i + 1), laptimes[currentrun][i] / 1000f);
                  }

                  logDebugMsg(laptimelog);

                  // determine add time for EOP which has no timestamp - assume fastest frequency

                  do
                  {
                     // This walk has no start test after each packet. It always finishes the frame
                     // it is in and is stopped only by the loop condition or a packet that would
                     // overrun the run.
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        // A packet that would not fit ends the walk of this run. The start test
                        // after the loop then decides whether to go on to the next run.
                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get200HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get200HzSize();

                           if (addtime > 5)
                           {
                              addtime = 5;
                           }
                        }
                     }

                     // Odd frames. No check against m_loggeddata_start follows a packet in this
                     // walk.
                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get100HzSize();

                           if (addtime > 10)
                           {
                              addtime = 10;
                           }
                        }
                     }

                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get50HzSize();

                           if (addtime > 20)
                           {
                              addtime = 20;
                           }
                        }
                     }

                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get25HzSize();

                           if (addtime > 40)
                           {
                              addtime = 40;
                           }
                        }
                     }

                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get12HzSize();

                           if (addtime > 80)
                           {
                              addtime = 80;
                           }
                        }
                     }

                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get6HzSize();

                           if (addtime > 160)
                           {
                              addtime = 160;
                           }
                        }
                     }

                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get3HzSize();

                           if (addtime > 320)
                           {
                              addtime = 320;
                           }
                        }
                     }

                     // Frame 127, the last frame before framecount wraps to 0.
                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get1HzSize();

                           if (addtime > 640)
                           {
                              addtime = 640;
                           }
                        }
                     }

                     // endtime covers every skipped frame, including the frames walked after the
                     // start byte was passed.
                     if (addtime < uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;
                  }
                  while (processed + runoffset < m_loggeddata_start || framecount != 0);
                  
                  // The do-while above continues past the start byte until framecount wraps to 0.
                  // CSV output therefore begins at frame 0 of a 128-frame cycle at or after
                  // m_loggeddata_start, with state reset. Example: if the start is reached during
                  // frame 40, frames 40 to 127 are skipped as well.
                  if (processed + runoffset >= m_loggeddata_start)
                  {
                     break;
                  }

                  // The start lies beyond this run, so its last lap time becomes the base for the
                  // next run's estimate.
                  previoustime = laptimes[currentrun].Last();

                  if (runalign > 0)
                  {
                     processed += runsize + pagesize - runalign;
                  }

                  else
                  {
                     processed += runsize;
                  }

                  framecount = 0;
                  runoffset = 0;
                  addtime = uint.MaxValue;
                  state = 0;
               }

               // Write walk for the remaining runs. Every record is written with a timestamp and
               // the endianness flag, and no record index.
               for (; currentrun < laptimes.Count(); currentrun++)
               {
                  // estimate run size

                  runsize = (int)((ulong)(laptimes[currentrun].Last() - previoustime) * logframesize / logframetime);

                  // For the resumed run previoustime is unchanged, so runsize matches the skip
                  // walk's value.
                  if (processed + runsize > m_loggeddata_end)
                  {
                     runsize = m_loggeddata_end - processed;
                  }

                  int runalign = runsize % pagesize;

                  // is laptime supported (>8000ms for 8ms pagesize) ? otherwise timing will be offset on each page

                  logDebugMsg(String.Format("Converting run {0}: {1} bytes (alignment: {2} bytes)", currentrun + 1, runsize, runalign));

                  string laptimelog = "";

                  for (int i = 0; i < laptimes[currentrun].Count(); i++)
                  {
                     laptimelog += String.Format("{0}    lap {1}: {2:0.0} sec",i>0?"\n":"", (i + 1), laptimes[currentrun][i] / 1000f);
                  }

                  logDebugMsg(laptimelog);

                  // determine add time for EOP which has no timestamp - assume fastest frequency

                  while (true)
                  {
                     // A new frame begins with the 200Hz slot, and state is 0 here unless the skip
                     // walk left a frame open.
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        // addtime is set before the write, as in MDF, so the stamp includes this
                        // frame's interval.
                        if (m_configfile.Get200HzSize() > 0)
                        {
                           if (addtime > 5)
                           {
                              addtime = 5;
                           }

                           // Passes the group slot, endtime + addtime, a copy of the packet bytes
                           // and database_isBigEndian.
                           csvfile.writeRecord(freq200group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get200HzSize()).ToArray(), database_isBigEndian);
                           runoffset += (int)m_configfile.Get200HzSize();
                        }
                     }

                     // In frames that also have a 200Hz packet, this record gets the same stamp,
                     // endtime + 5.
                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           if (addtime > 10)
                           {
                              addtime = 10;
                           }

                           csvfile.writeRecord(freq100group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get100HzSize()).ToArray(), database_isBigEndian);
                           runoffset += (int)m_configfile.Get100HzSize();
                        }
                     }

                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           if (addtime > 20)
                           {
                              addtime = 20;
                           }

                           csvfile.writeRecord(freq50group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get50HzSize()).ToArray(), database_isBigEndian);
                           runoffset += (int)m_configfile.Get50HzSize();
                        }
                     }

                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           if (addtime > 40)
                           {
                              addtime = 40;
                           }

                           csvfile.writeRecord(freq25group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get25HzSize()).ToArray(), database_isBigEndian);
                           runoffset += (int)m_configfile.Get25HzSize();
                        }
                     }

                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           if (addtime > 80)
                           {
                              addtime = 80;
                           }

                           csvfile.writeRecord(freq12group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get12HzSize()).ToArray(), database_isBigEndian);
                           runoffset += (int)m_configfile.Get12HzSize();
                        }
                     }

                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           if (addtime > 160)
                           {
                              addtime = 160;
                           }

                           csvfile.writeRecord(freq6group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get6HzSize()).ToArray(), database_isBigEndian);
                           runoffset += (int)m_configfile.Get6HzSize();
                        }
                     }

                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           if (addtime > 320)
                           {
                              addtime = 320;
                           }

                           csvfile.writeRecord(freq3group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get3HzSize()).ToArray(), database_isBigEndian);
                           runoffset += (int)m_configfile.Get3HzSize();
                        }
                     }

                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           if (addtime > 640)
                           {
                              addtime = 640;
                           }

                           // Frame 127 only. The 1Hz record shares the frame's stamp.
                           csvfile.writeRecord(freq1group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get1HzSize()).ToArray(), database_isBigEndian);
                           runoffset += (int)m_configfile.Get1HzSize();
                        }
                     }

                     // endtime is not advanced for a frame that carried no packet.
                     if (addtime < uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;

                     // report progress

                     currentprogress = (((processed + runoffset - m_loggeddata_start) >> 7) * 100) / ((m_loggeddata_end - m_loggeddata_start) >> 7);

                     // Same percentage formula as in the other branches, reported only on change.
                     if (currentprogress != oldprogress)
                     {
                        oldprogress = currentprogress;
                        m_exportjob_create.ReportProgress(oldprogress);
                     }
                  }

                  // Rounds the next run's start up to a page boundary.
                  if (runsize % pagesize > 0)
                  {
                     processed += runsize + pagesize - runsize % pagesize;
                  }

                  else
                  {
                     processed += runsize;
                  }

                  previoustime = laptimes[currentrun].Last();
                  framecount = 0;
                  runoffset = 0;
                  addtime = uint.MaxValue;
                  state = 0;
               }

               // last (or only) run

               if (m_loggeddata_end - processed < pagesize)
               {
                  // Less than a page left, or processed already past the end.
                  runsize = 0;
               }

               else
               {
                  // The last run ends one page before m_loggeddata_end.
                  runsize = m_loggeddata_end - processed - pagesize;
               }

               logDebugMsg(String.Format("    last lap: {0} bytes (alignment: {1} bytes)", runsize, runsize % pagesize));

               // determine key time if currentrun started before laptimer - mark
               // possibly even at/after the end in which case the whole pre/post
               // ... handling gets a bit fuzzy

               if (processed < m_loggeddata_start)
               {
                  // Unlike the CSV skip walk above, this one tests the start after each packet and
                  // has no framecount condition, so it can stop mid-frame as the MDF and 2D walks
                  // do.
                  do
                  {
                     if ((state & 1) == 0)
                     {
                        state |= 1;

                        if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get200HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get200HzSize();

                           if (addtime > 5)
                           {
                              addtime = 5;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 1) == 1 && (state & 2) == 0)
                     {
                        state |= 2;

                        if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get100HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get100HzSize();

                           if (addtime > 10)
                           {
                              addtime = 10;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 3) == 3 && (state & 4) == 0)
                     {
                        state |= 4;

                        if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get50HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get50HzSize();

                           if (addtime > 20)
                           {
                              addtime = 20;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 7) == 7 && (state & 8) == 0)
                     {
                        state |= 8;

                        if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get25HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get25HzSize();

                           if (addtime > 40)
                           {
                              addtime = 40;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 15) == 15 && (state & 16) == 0)
                     {
                        state |= 16;

                        if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get12HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get12HzSize();

                           if (addtime > 80)
                           {
                              addtime = 80;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                     {
                        state |= DataFreq6Hz;

                        if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get6HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get6HzSize();

                           if (addtime > 160)
                           {
                              addtime = 160;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                     {
                        state |= DataFreq3Hz;

                        if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get3HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get3HzSize();

                           if (addtime > 320)
                           {
                              addtime = 320;
                           }
                        }

                        if (processed + runoffset >= m_loggeddata_start)
                        {
                           break;
                        }
                     }

                     if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                     {
                        state |= DataFreq1Hz;

                        if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                        {
                           break;
                        }

                        if (m_configfile.Get1HzSize() > 0)
                        {
                           runoffset += (int)m_configfile.Get1HzSize();

                           if (addtime > 640)
                           {
                              addtime = 640;
                           }
                        }
                     }

                     if (addtime < uint.MaxValue)
                     {
                        endtime += addtime;
                     }

                     // next frame

                     framecount = (framecount + 1) & 127;

                     // reset addtime to max

                     addtime = uint.MaxValue;

                     // reset state

                     state = 0;
                  }
                  while (processed + runoffset < m_loggeddata_start);

                  // Moves processed on only if the start was not reached inside the last run.
                  if (processed + runoffset < m_loggeddata_start)
                  {
                     processed += runsize;
                  }
               }

               // Writes the last run, continuing any frame left open by the walk above.
               while (true)
               {
                  if ((state & 1) == 0)
                  {
                     state |= 1;

                     if (runoffset + (int)m_configfile.Get200HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get200HzSize() > 0)
                     {
                        if (addtime > 5)
                        {
                           addtime = 5;
                        }

                        // Same stamp rule as in the per-run loop: endtime plus 5 for a frame with
                        // a 200Hz packet.
                        csvfile.writeRecord(freq200group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get200HzSize()).ToArray(), database_isBigEndian);
                        runoffset += (int)m_configfile.Get200HzSize();
                     }
                  }

                  if ((framecount & 1) == 1 && (state & 2) == 0)
                  {
                     state |= 2;

                     if (runoffset + (int)m_configfile.Get100HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get100HzSize() > 0)
                     {
                        if (addtime > 10)
                        {
                           addtime = 10;
                        }

                        csvfile.writeRecord(freq100group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get100HzSize()).ToArray(), database_isBigEndian);
                        runoffset += (int)m_configfile.Get100HzSize();
                     }
                  }

                  if ((framecount & 3) == 3 && (state & 4) == 0)
                  {
                     state |= 4;

                     if (runoffset + (int)m_configfile.Get50HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get50HzSize() > 0)
                     {
                        if (addtime > 20)
                        {
                           addtime = 20;
                        }

                        csvfile.writeRecord(freq50group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get50HzSize()).ToArray(), database_isBigEndian);
                        runoffset += (int)m_configfile.Get50HzSize();
                     }
                  }

                  if ((framecount & 7) == 7 && (state & 8) == 0)
                  {
                     state |= 8;

                     if (runoffset + (int)m_configfile.Get25HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get25HzSize() > 0)
                     {
                        if (addtime > 40)
                        {
                           addtime = 40;
                        }

                        csvfile.writeRecord(freq25group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get25HzSize()).ToArray(), database_isBigEndian);
                        runoffset += (int)m_configfile.Get25HzSize();
                     }
                  }

                  if ((framecount & 15) == 15 && (state & 16) == 0)
                  {
                     state |= 16;

                     if (runoffset + (int)m_configfile.Get12HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get12HzSize() > 0)
                     {
                        if (addtime > 80)
                        {
                           addtime = 80;
                        }

                        csvfile.writeRecord(freq12group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get12HzSize()).ToArray(), database_isBigEndian);
                        runoffset += (int)m_configfile.Get12HzSize();
                     }
                  }

                  if ((framecount & 31) == 31 && (state & DataFreq6Hz) == 0)
                  {
                     state |= DataFreq6Hz;

                     if (runoffset + (int)m_configfile.Get6HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get6HzSize() > 0)
                     {
                        if (addtime > 160)
                        {
                           addtime = 160;
                        }

                        csvfile.writeRecord(freq6group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get6HzSize()).ToArray(), database_isBigEndian);
                        runoffset += (int)m_configfile.Get6HzSize();
                     }
                  }

                  if ((framecount & 63) == 63 && (state & DataFreq3Hz) == 0)
                  {
                     state |= DataFreq3Hz;

                     if (runoffset + (int)m_configfile.Get3HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get3HzSize() > 0)
                     {
                        if (addtime > 320)
                        {
                           addtime = 320;
                        }

                        csvfile.writeRecord(freq3group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get3HzSize()).ToArray(), database_isBigEndian);
                        runoffset += (int)m_configfile.Get3HzSize();
                     }
                  }

                  if ((framecount & 127) == 127 && (state & DataFreq1Hz) == 0)
                  {
                     state |= DataFreq1Hz;

                     if (runoffset + (int)m_configfile.Get1HzSize() > runsize)
                     {
                        break;
                     }

                     if (m_configfile.Get1HzSize() > 0)
                     {
                        if (addtime > 640)
                        {
                           addtime = 640;
                        }

                        // Frame 127 only, the last packet of the cycle.
                        csvfile.writeRecord(freq1group, endtime + addtime, m_loggeddata.AsSpan(processed + runoffset, (int)m_configfile.Get1HzSize()).ToArray(), database_isBigEndian);
                        runoffset += (int)m_configfile.Get1HzSize();
                     }
                  }

                  // After the final frame, endtime is the time of the last record.
                  if (addtime < uint.MaxValue)
                  {
                     endtime += addtime;
                  }

                  // next frame

                  framecount = (framecount + 1) & 127;

                  // reset addtime to max

                  addtime = uint.MaxValue;

                  // reset state

                  state = 0;

                  // report progress

                  currentprogress = (((processed + runoffset - m_loggeddata_start) >> 7) * 100) / ((m_loggeddata_end - m_loggeddata_start) >> 7);

                  // Events only on a change of the percentage.
                  if (currentprogress != oldprogress)
                  {
                     oldprogress = currentprogress;
                     m_exportjob_create.ReportProgress(oldprogress);
                  }
               }

               // Adds the last run's size without rounding, for the closing log line.
               processed += runsize;
               logDebugMsg(String.Format("CSV - processed {0} / {1} bytes", processed, exportsize));
               // Sent explicitly, since the last computed percentage may stop short of 100.
               m_exportjob_create.ReportProgress(100);

               // setup triggers - NA for CSV

               csvfile.close();
               // Logged after close returns without throwing.
               logDebugMsg("CSV - created succesfully, saved to: " + argexportjobcreate.path);
            }

            catch (ApplicationException ex)
            {
               // The exception message becomes the DoWork result.
               exporterror = ex.Message;
               logDebugMsg("Error creating CSV " + Path.GetFileName(argexportjobcreate.path) + ": " + ex.Message);
            }
         }

         // Only the message of a caught ApplicationException can reach this point as an error.
         // Other exceptions have already left the method.
         if (string.IsNullOrEmpty(exporterror))
         {
            // A null result marks a finished export.
            e.Result = null;
         }

         else
         {
            // The message from the writer's exception is returned as the result.
            e.Result = exporterror;
         }
      }

      #endregion
   }
}
