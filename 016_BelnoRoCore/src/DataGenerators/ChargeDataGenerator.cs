/*
 * Generates simulated charger readings by looking up a fixed charge curve at the current point in
 * a run. The constructor fixes the run length from the demo parameters. Each GetData call divides
 * the elapsed generation time by that length to get a position on the table's Time axis. It then
 * interpolates a voltage and, optionally, a current at that position and scales them by
 * ChargeVoltage and ChargeCurrent. The base class adds each sample's step to its running capacity
 * and energy totals, and the outside caller must call Tick between samples so the curve advances.
 */
using System.Linq;
using BelnoRo.Core.Data;

namespace BelnoRo.Core.DataGenerators
{
    /// <summary>
    /// Two lookup methods walk the same table independently and both clamp past its end. Voltage is
    /// normalized so the curve ends exactly at ChargeVoltage; current is used as stored.
    /// </summary>
    public class ChargeDataGenerator : DataGenerator
    {
        /// <summary>
        /// Run length in the units GenerationTimeMS counts in; it is the divisor that maps elapsed
        /// generation time onto the table's Time axis. It is set once by Initialize and read on
        /// every sample.
        /// </summary>
        private double _totalDuration;
        /// <summary>
        /// When false, every sample reports zero current, so the base class integrates with zero
        /// current while voltage still follows the curve.
        /// </summary>
        private readonly bool _generateCurrent;

        /// <summary>
        /// Charge curve sampled at rising Time values, from just above 0 to 1.04, with each row
        /// giving Voltage and Amperes as multipliers of the configured charge voltage and current.
        /// Both lookups rely on Time strictly increasing row by row, which also keeps the two x
        /// values passed to Interpolate distinct. The last row holds the same voltage as the row
        /// before it, so voltage stays flat once the lookup clamps there.
        /// </summary>
        private readonly EmuData[] _emuValues =
        {
            new EmuData { Time = 3.994E-05, Voltage = 0.79549022, Amperes = 0.96449375 },
            new EmuData { Time = 0.00128486, Voltage = 0.85441135, Amperes = 0.99222982 },
            new EmuData { Time = 0.0025747, Voltage = 0.87490123, Amperes = 0.98946896 },
            new EmuData { Time = 0.00386393, Voltage = 0.89088784, Amperes = 0.98812116 },
            new EmuData { Time = 0.00515378, Voltage = 0.90380396, Amperes = 0.9872054 },
            new EmuData { Time = 0.006443, Voltage = 0.91425821, Amperes = 0.98623329 },
            new EmuData { Time = 0.00773285, Voltage = 0.92260773, Amperes = 0.98521396 },
            new EmuData { Time = 0.0090227, Voltage = 0.92944705, Amperes = 0.98450537 },
            new EmuData { Time = 0.0103088, Voltage = 0.93539252, Amperes = 0.98362112 },
            new EmuData { Time = 0.01159865, Voltage = 0.94107816, Amperes = 0.98315451 },
            new EmuData { Time = 0.01288787, Voltage = 0.94590945, Amperes = 0.98246259 },
            new EmuData { Time = 0.01417772, Voltage = 0.95021365, Amperes = 0.98168122 },
            new EmuData { Time = 0.01546695, Voltage = 0.95373458, Amperes = 0.98050032 },
            new EmuData { Time = 0.0167568, Voltage = 0.95784586, Amperes = 0.98015717 },
            new EmuData { Time = 0.01804664, Voltage = 0.96164544, Amperes = 0.97951751 },
            new EmuData { Time = 0.01933275, Voltage = 0.96516144, Amperes = 0.97948743 },
            new EmuData { Time = 0.02012338, Voltage = 0.96820332, Amperes = 0.97865835 },
            new EmuData { Time = 0.02515672, Voltage = 0.98031412, Amperes = 0.97736017 },
            new EmuData { Time = 0.0301857, Voltage = 0.99015677, Amperes = 0.97543245 },
            new EmuData { Time = 0.03521779, Voltage = 0.99917461, Amperes = 0.97369247 },
            new EmuData { Time = 0.04025113, Voltage = 1.00734009, Amperes = 0.97250837 },
            new EmuData { Time = 0.04528447, Voltage = 1.01419304, Amperes = 0.97074528 },
            new EmuData { Time = 0.05031532, Voltage = 1.02058204, Amperes = 0.96969583 },
            new EmuData { Time = 0.05534866, Voltage = 1.02632371, Amperes = 0.96889395 },
            new EmuData { Time = 0.06037888, Voltage = 1.03152135, Amperes = 0.96848176 },
            new EmuData { Time = 0.06541285, Voltage = 1.03532222, Amperes = 0.96791011 },
            new EmuData { Time = 0.07044307, Voltage = 1.03798831, Amperes = 0.96696427 },
            new EmuData { Time = 0.07547454, Voltage = 1.04025571, Amperes = 0.96648708 },
            new EmuData { Time = 0.08050663, Voltage = 1.04188812, Amperes = 0.96593426 },
            new EmuData { Time = 0.08553872, Voltage = 1.04315469, Amperes = 0.96563947 },
            new EmuData { Time = 0.09057082, Voltage = 1.04466945, Amperes = 0.96547798 },
            new EmuData { Time = 0.09560291, Voltage = 1.04532189, Amperes = 0.9648383 },
            new EmuData { Time = 0.10063188, Voltage = 1.04683734, Amperes = 0.96483461 },
            new EmuData { Time = 0.10566522, Voltage = 1.0478791, Amperes = 0.96459003 },
            new EmuData { Time = 0.11069856, Voltage = 1.04884005, Amperes = 0.96397456 },
            new EmuData { Time = 0.11573066, Voltage = 1.04993774, Amperes = 0.96370365 },
            new EmuData { Time = 0.12076275, Voltage = 1.05140128, Amperes = 0.96355935 },
            new EmuData { Time = 0.12579484, Voltage = 1.05303135, Amperes = 0.96367459 },
            new EmuData { Time = 0.13082694, Voltage = 1.0543546, Amperes = 0.96339463 },
            new EmuData { Time = 0.13585716, Voltage = 1.05582877, Amperes = 0.96325304 },
            new EmuData { Time = 0.14088738, Voltage = 1.05692681, Amperes = 0.96274343 },
            new EmuData { Time = 0.14592072, Voltage = 1.05846581, Amperes = 0.96261434 },
            new EmuData { Time = 0.15095282, Voltage = 1.06033798, Amperes = 0.96271282 },
            new EmuData { Time = 0.15598678, Voltage = 1.06139293, Amperes = 0.96216794 },
            new EmuData { Time = 0.16102012, Voltage = 1.06292742, Amperes = 0.96185648 },
            new EmuData { Time = 0.16605346, Voltage = 1.06446078, Amperes = 0.96178768 },
            new EmuData { Time = 0.17108556, Voltage = 1.06611846, Amperes = 0.96201537 },
            new EmuData { Time = 0.17611952, Voltage = 1.06764349, Amperes = 0.96170642 },
            new EmuData { Time = 0.18115286, Voltage = 1.0686263, Amperes = 0.96116731 },
            new EmuData { Time = 0.18618308, Voltage = 1.07003357, Amperes = 0.96117657 },
            new EmuData { Time = 0.19121393, Voltage = 1.07149715, Amperes = 0.96093657 },
            new EmuData { Time = 0.19624727, Voltage = 1.07285205, Amperes = 0.96114443 },
            new EmuData { Time = 0.20128061, Voltage = 1.07380507, Amperes = 0.96079611 },
            new EmuData { Time = 0.20631146, Voltage = 1.07515604, Amperes = 0.96066285 },
            new EmuData { Time = 0.21134168, Voltage = 1.07665288, Amperes = 0.96089926 },
            new EmuData { Time = 0.21637502, Voltage = 1.0778917, Amperes = 0.96056232 },
            new EmuData { Time = 0.22140711, Voltage = 1.07873049, Amperes = 0.96022351 },
            new EmuData { Time = 0.22643921, Voltage = 1.0798282, Amperes = 0.96003666 },
            new EmuData { Time = 0.2314713, Voltage = 1.08118572, Amperes = 0.96017573 },
            new EmuData { Time = 0.23650277, Voltage = 1.08219932, Amperes = 0.96001318 },
            new EmuData { Time = 0.24153486, Voltage = 1.08281161, Amperes = 0.95961833 },
            new EmuData { Time = 0.24656883, Voltage = 1.08368409, Amperes = 0.95956262 },
            new EmuData { Time = 0.25160217, Voltage = 1.08444403, Amperes = 0.95947194 },
            new EmuData { Time = 0.25663551, Voltage = 1.08563413, Amperes = 0.95974023 },
            new EmuData { Time = 0.2616676, Voltage = 1.08639767, Amperes = 0.95974567 },
            new EmuData { Time = 0.26670157, Voltage = 1.08686454, Amperes = 0.9593471 },
            new EmuData { Time = 0.27173491, Voltage = 1.08751187, Amperes = 0.95921503 },
            new EmuData { Time = 0.27676513, Voltage = 1.0884766, Amperes = 0.95942284 },
            new EmuData { Time = 0.28179723, Voltage = 1.08912531, Amperes = 0.95953117 },
            new EmuData { Time = 0.28682932, Voltage = 1.08971061, Amperes = 0.9590334 },
            new EmuData { Time = 0.29186079, Voltage = 1.0901857, Amperes = 0.95901361 },
            new EmuData { Time = 0.29689288, Voltage = 1.09094, Amperes = 0.9589655 },
            new EmuData { Time = 0.30192498, Voltage = 1.09194074, Amperes = 0.95921429 },
            new EmuData { Time = 0.30695707, Voltage = 1.09219868, Amperes = 0.95873633 },
            new EmuData { Time = 0.31198916, Voltage = 1.09284265, Amperes = 0.95878483 },
            new EmuData { Time = 0.31702126, Voltage = 1.0937426, Amperes = 0.95900818 },
            new EmuData { Time = 0.32205272, Voltage = 1.09447461, Amperes = 0.9588665 },
            new EmuData { Time = 0.3270817, Voltage = 1.09520663, Amperes = 0.95877442 },
            new EmuData { Time = 0.33211566, Voltage = 1.09561777, Amperes = 0.95841562 },
            new EmuData { Time = 0.337149, Voltage = 1.0963777, Amperes = 0.95806489 },
            new EmuData { Time = 0.34217923, Voltage = 1.09740718, Amperes = 0.9582593 },
            new EmuData { Time = 0.34721132, Voltage = 1.09827548, Amperes = 0.95826898 },
            new EmuData { Time = 0.35224466, Voltage = 1.09865749, Amperes = 0.95790011 },
            new EmuData { Time = 0.35727863, Voltage = 1.09963358, Amperes = 0.95795149 },
            new EmuData { Time = 0.36231197, Voltage = 1.10066861, Amperes = 0.95811951 },
            new EmuData { Time = 0.36734406, Voltage = 1.10148508, Amperes = 0.95807678 },
            new EmuData { Time = 0.3723774, Voltage = 1.10209123, Amperes = 0.95762699 },
            new EmuData { Time = 0.37741137, Voltage = 1.10285113, Amperes = 0.95755879 },
            new EmuData { Time = 0.38244159, Voltage = 1.10410344, Amperes = 0.95793174 },
            new EmuData { Time = 0.38747493, Voltage = 1.1051733, Amperes = 0.95773952 },
            new EmuData { Time = 0.39250578, Voltage = 1.10569383, Amperes = 0.95740476 },
            new EmuData { Time = 0.39753912, Voltage = 1.10670709, Amperes = 0.9573665 },
            new EmuData { Time = 0.40256934, Voltage = 1.10762464, Amperes = 0.9573003 },
            new EmuData { Time = 0.40760143, Voltage = 1.10917123, Amperes = 0.95746949 },
            new EmuData { Time = 0.41263352, Voltage = 1.1101848, Amperes = 0.95756966 },
            new EmuData { Time = 0.41766562, Voltage = 1.11101333, Amperes = 0.95716155 },
            new EmuData { Time = 0.42269397, Voltage = 1.11210313, Amperes = 0.9570995 },
            new EmuData { Time = 0.42772793, Voltage = 1.11337757, Amperes = 0.95700406 },
            new EmuData { Time = 0.43276127, Voltage = 1.11479989, Amperes = 0.95723943 },
            new EmuData { Time = 0.43779337, Voltage = 1.11568549, Amperes = 0.95679834 },
            new EmuData { Time = 0.44282671, Voltage = 1.11702071, Amperes = 0.95677752 },
            new EmuData { Time = 0.44786067, Voltage = 1.11860632, Amperes = 0.95702893 },
            new EmuData { Time = 0.4528909, Voltage = 1.11959766, Amperes = 0.95644213 },
            new EmuData { Time = 0.45792424, Voltage = 1.12070435, Amperes = 0.95620663 },
            new EmuData { Time = 0.4629582, Voltage = 1.12238409, Amperes = 0.95635432 },
            new EmuData { Time = 0.46798967, Voltage = 1.1238409, Amperes = 0.95617227 },
            new EmuData { Time = 0.47302364, Voltage = 1.12550826, Amperes = 0.95617409 },
            new EmuData { Time = 0.47805573, Voltage = 1.12747159, Amperes = 0.95629531 },
            new EmuData { Time = 0.4830872, Voltage = 1.12824493, Amperes = 0.95554377 },
            new EmuData { Time = 0.48811929, Voltage = 1.1299894, Amperes = 0.95546624 },
            new EmuData { Time = 0.49315139, Voltage = 1.13184097, Amperes = 0.95539207 },
            new EmuData { Time = 0.49818348, Voltage = 1.13380632, Amperes = 0.95547633 },
            new EmuData { Time = 0.50321557, Voltage = 1.13471631, Amperes = 0.95469117 },
            new EmuData { Time = 0.50824704, Voltage = 1.13643265, Amperes = 0.95451482 },
            new EmuData { Time = 0.51327914, Voltage = 1.13887412, Amperes = 0.95516125 },
            new EmuData { Time = 0.51831123, Voltage = 1.14076049, Amperes = 0.95506804 },
            new EmuData { Time = 0.52334332, Voltage = 1.14189109, Amperes = 0.95439179 },
            new EmuData { Time = 0.52837542, Voltage = 1.1443094, Amperes = 0.95459302 },
            new EmuData { Time = 0.53340751, Voltage = 1.146167, Amperes = 0.95428766 },
            new EmuData { Time = 0.53843898, Voltage = 1.14841846, Amperes = 0.95455629 },
            new EmuData { Time = 0.54347107, Voltage = 1.15009723, Amperes = 0.95406313 },
            new EmuData { Time = 0.54850316, Voltage = 1.15176704, Amperes = 0.95355229 },
            new EmuData { Time = 0.55353651, Voltage = 1.15387727, Amperes = 0.95331771 },
            new EmuData { Time = 0.55856735, Voltage = 1.15644909, Amperes = 0.95334873 },
            new EmuData { Time = 0.56360069, Voltage = 1.15883787, Amperes = 0.95350207 },
            new EmuData { Time = 0.56863403, Voltage = 1.1602361, Amperes = 0.95245979 },
            new EmuData { Time = 0.57366613, Voltage = 1.16282908, Amperes = 0.95271326 },
            new EmuData { Time = 0.57870009, Voltage = 1.1648792, Amperes = 0.9523859 },
            new EmuData { Time = 0.58373343, Voltage = 1.1673664, Amperes = 0.95311648 },
            new EmuData { Time = 0.58876366, Voltage = 1.16956244, Amperes = 0.95230104 },
            new EmuData { Time = 0.59379762, Voltage = 1.1712446, Amperes = 0.94272827 },
            new EmuData { Time = 0.59882784, Voltage = 1.17324291, Amperes = 0.93965353 },
            new EmuData { Time = 0.60386118, Voltage = 1.17570346, Amperes = 0.93833112 },
            new EmuData { Time = 0.60889203, Voltage = 1.1775773, Amperes = 0.93781584 },
            new EmuData { Time = 0.61392537, Voltage = 1.17982895, Amperes = 0.93794528 },
            new EmuData { Time = 0.61895559, Voltage = 1.18156355, Amperes = 0.93801618 },
            new EmuData { Time = 0.62398956, Voltage = 1.18445611, Amperes = 0.93933429 },
            new EmuData { Time = 0.62901978, Voltage = 1.18633053, Amperes = 0.94028493 },
            new EmuData { Time = 0.63405187, Voltage = 1.18812272, Amperes = 0.94109401 },
            new EmuData { Time = 0.63908334, Voltage = 1.19031399, Amperes = 0.94271531 },
            new EmuData { Time = 0.64411543, Voltage = 1.19286029, Amperes = 0.94502491 },
            new EmuData { Time = 0.64914753, Voltage = 1.19542153, Amperes = 0.96302345 },
            new EmuData { Time = 0.65417962, Voltage = 1.19736355, Amperes = 0.9296767 },
            new EmuData { Time = 0.65921171, Voltage = 1.19865824, Amperes = 0.87797474 },
            new EmuData { Time = 0.66424381, Voltage = 1.20003735, Amperes = 0.83051148 },
            new EmuData { Time = 0.66927528, Voltage = 1.20155825, Amperes = 0.78413966 },
            new EmuData { Time = 0.67430737, Voltage = 1.20245789, Amperes = 0.74039661 },
            new EmuData { Time = 0.67933946, Voltage = 1.20363998, Amperes = 0.70056518 },
            new EmuData { Time = 0.68437156, Voltage = 1.20495252, Amperes = 0.66189553 },
            new EmuData { Time = 0.6894049, Voltage = 1.20607872, Amperes = 0.62702551 },
            new EmuData { Time = 0.69443886, Voltage = 1.20632366, Amperes = 0.59498349 },
            new EmuData { Time = 0.6994722, Voltage = 1.20763665, Amperes = 0.565107 },
            new EmuData { Time = 0.7045043, Voltage = 1.20869829, Amperes = 0.53585152 },
            new EmuData { Time = 0.70953764, Voltage = 1.20972753, Amperes = 0.50744273 },
            new EmuData { Time = 0.71456973, Voltage = 1.2105181, Amperes = 0.48040099 },
            new EmuData { Time = 0.71960183, Voltage = 1.21073266, Amperes = 0.45506192 },
            new EmuData { Time = 0.72463392, Voltage = 1.2114498, Amperes = 0.43436188 },
            new EmuData { Time = 0.72966539, Voltage = 1.21283125, Amperes = 0.41308722 },
            new EmuData { Time = 0.73469748, Voltage = 1.21339887, Amperes = 0.3919907 },
            new EmuData { Time = 0.73972957, Voltage = 1.2135472, Amperes = 0.37195108 },
            new EmuData { Time = 0.74476167, Voltage = 1.21416638, Amperes = 0.35227532 },
            new EmuData { Time = 0.74979376, Voltage = 1.21467299, Amperes = 0.33383695 },
            new EmuData { Time = 0.75482523, Voltage = 1.21567937, Amperes = 0.31762677 },
            new EmuData { Time = 0.75985732, Voltage = 1.21584049, Amperes = 0.30208219 },
            new EmuData { Time = 0.76488942, Voltage = 1.21619284, Amperes = 0.28710871 },
            new EmuData { Time = 0.76992276, Voltage = 1.21678391, Amperes = 0.27302734 },
            new EmuData { Time = 0.77495672, Voltage = 1.21754544, Amperes = 0.26016182 },
            new EmuData { Time = 0.77998882, Voltage = 1.21798802, Amperes = 0.24800267 },
            new EmuData { Time = 0.78502216, Voltage = 1.21788159, Amperes = 0.23598204 },
            new EmuData { Time = 0.7900555, Voltage = 1.21836003, Amperes = 0.22491029 },
            new EmuData { Time = 0.79508635, Voltage = 1.21891711, Amperes = 0.21482998 },
            new EmuData { Time = 0.80011969, Voltage = 1.21931129, Amperes = 0.20479321 },
            new EmuData { Time = 0.80514991, Voltage = 1.21923255, Amperes = 0.19487766 },
            new EmuData { Time = 0.81018387, Voltage = 1.21990254, Amperes = 0.18627885 },
            new EmuData { Time = 0.81521409, Voltage = 1.2201559, Amperes = 0.17791071 },
            new EmuData { Time = 0.82024619, Voltage = 1.22044421, Amperes = 0.16960578 },
            new EmuData { Time = 0.82527766, Voltage = 1.22074717, Amperes = 0.16172919 },
            new EmuData { Time = 0.83030975, Voltage = 1.22064098, Amperes = 0.15468726 },
            new EmuData { Time = 0.83534184, Voltage = 1.22075241, Amperes = 0.14799576 },
            new EmuData { Time = 0.84037394, Voltage = 1.22145807, Amperes = 0.14172205 },
            new EmuData { Time = 0.84540728, Voltage = 1.22198109, Amperes = 0.13547185 },
            new EmuData { Time = 0.85044124, Voltage = 1.22148983, Amperes = 0.12967988 },
            new EmuData { Time = 0.85547459, Voltage = 1.22170938, Amperes = 0.12440481 },
            new EmuData { Time = 0.86050668, Voltage = 1.22256126, Amperes = 0.11899226 },
            new EmuData { Time = 0.86554002, Voltage = 1.22235195, Amperes = 0.11379673 },
            new EmuData { Time = 0.87057399, Voltage = 1.22257718, Amperes = 0.10945945 },
            new EmuData { Time = 0.87560421, Voltage = 1.22221598, Amperes = 0.10474751 },
            new EmuData { Time = 0.8806363, Voltage = 1.22271797, Amperes = 0.10058426 },
            new EmuData { Time = 0.88566777, Voltage = 1.22302766, Amperes = 0.09633425 },
            new EmuData { Time = 0.89069986, Voltage = 1.22322473, Amperes = 0.09245584 },
            new EmuData { Time = 0.89573196, Voltage = 1.22283517, Amperes = 0.08908603 },
            new EmuData { Time = 0.90076405, Voltage = 1.22301194, Amperes = 0.08550429 },
            new EmuData { Time = 0.90579614, Voltage = 1.22379142, Amperes = 0.08204064 },
            new EmuData { Time = 0.91082824, Voltage = 1.22347815, Amperes = 0.07891417 },
            new EmuData { Time = 0.91586158, Voltage = 1.22359077, Amperes = 0.07605465 },
            new EmuData { Time = 0.92089492, Voltage = 1.22375292, Amperes = 0.07307131 },
            new EmuData { Time = 0.92592701, Voltage = 1.22431863, Amperes = 0.07039389 },
            new EmuData { Time = 0.93096035, Voltage = 1.22412569, Amperes = 0.06802396 },
            new EmuData { Time = 0.93599432, Voltage = 1.22398489, Amperes = 0.06538207 },
            new EmuData { Time = 0.94102579, Voltage = 1.22367954, Amperes = 0.06252625 },
            new EmuData { Time = 0.94605788, Voltage = 1.224182, Amperes = 0.06028269 },
            new EmuData { Time = 0.95108997, Voltage = 1.22462845, Amperes = 0.05815314 },
            new EmuData { Time = 0.95612207, Voltage = 1.2247411, Amperes = 0.05574 },
            new EmuData { Time = 0.96115416, Voltage = 1.22429463, Amperes = 0.05414319 },
            new EmuData { Time = 0.96618625, Voltage = 1.22414863, Amperes = 0.05206994 },
            new EmuData { Time = 0.97121772, Voltage = 1.22454799, Amperes = 0.0500924 },
            new EmuData { Time = 0.97624857, Voltage = 1.22516804, Amperes = 0.04665848 },
            new EmuData { Time = 0.98128191, Voltage = 1.22488586, Amperes = 0.04532309 },
            new EmuData { Time = 0.98631525, Voltage = 1.2248363, Amperes = 0.04338126 },
            new EmuData { Time = 0.99134922, Voltage = 1.22482954, Amperes = 0.04196566 },
            new EmuData { Time = 0.99638131, Voltage = 1.2248577, Amperes = 0.04056349 },
            new EmuData { Time = 1.04, Voltage = 1.2248577, Amperes = 0.025 }
        };

        /// <summary>
        /// Parameters is assigned by the base constructor before this body runs, so Initialize can
        /// read it here. The choice of whether to report current is fixed for the generator's
        /// lifetime.
        /// </summary>
        public ChargeDataGenerator(DemoParameters parameters, bool generateCurrent) : base(parameters)
        {
            // Initialize depends only on Parameters, so running it before _generateCurrent is
            // assigned does not change its result.
            Initialize();

            _generateCurrent = generateCurrent;
        }

        private void Initialize()
        {
            // Run length is the value Utils.MillisecFromHours returns for RatedCapacity /
            // ChargeCurrent, stretched by 1.5. For example, if that value is M, _totalDuration is
            // 1.5M, and table Time 1.0 is reached when GenerationTimeMS equals 1.5M. Past 1.04 ×
            // 1.5M the lookups clamp to the final row.
            _totalDuration = Utils.MillisecFromHours(Parameters.RatedCapacity / Parameters.ChargeCurrent) * 1.5;
        }

        public IChargerData GetData()
        {
            // A ChargerData is taken from ObjectPool, filled in place, and returned through the
            // IChargerData interface.
            var data = ObjectPool.New<ChargerData>();
            FillChargerData(data);
            return data;
        }

        private void FillChargerData(ChargerData data)
        {
            // The timestamp comes from TimeMS, which only Tick advances. The curve position below
            // uses GenerationTimeMS instead, which has a public setter and can be moved on its
            // own.
            data.TimeMS = TimeMS;
            // Position is GenerationTimeMS / _totalDuration. For example, at half the run it is
            // 0.5, which falls between the rows at 0.49818348 and 0.50321557, giving about 1.1341
            // before normalization. Subtracting the offset leaves about 0.909, so VBat is about
            // 0.909 × ChargeVoltage.
            data.VBat = GetVvalByTime(GenerationTimeMS / _totalDuration, true) * Parameters.ChargeVoltage;
            if (_generateCurrent)
            {
                // Current uses the same position as voltage but is not normalized. Past the
                // table's end it stays at the last row's Amperes times ChargeCurrent.
                data.ChargeCurrent = GetIvalByTime(GenerationTimeMS / _totalDuration) * Parameters.ChargeCurrent;
            }
            else
            {
                // Forced to zero so the Ah and Wh integration below sees no current.
                data.ChargeCurrent = 0.0;
            }
            
            // VBat and ChargeCurrent must be final before this call, because the base class
            // integrates from the previous sample to this one and then stores these values as the
            // next starting point.
            UpdateAhWh(data.VBat, data.ChargeCurrent);
            // Totals are read after UpdateAhWh, so they already include the step ending at this
            // sample.
            data.Capacity_Ah = RunningCapacity;
            data.Energy_Wh = RunningEnergy;
        }

        /// <summary>
        /// Straight-line interpolation through (x0, y0) and (x1, y1), written as a weighted sum of
        /// the two y values. For example, with (0, 1), (2, 3) and x = 0.5, the result is 1 × 0.75 +
        /// 3 × 0.25 = 1.5. When x is outside [x0, x1], the same formula extends the line.
        /// </summary>
        private static double Interpolate(double x0, double y0, double x1, double y1, double x)
        {
            return y0 * (x - x1) / (x0 - x1) + y1 * (x - x0) / (x1 - x0);
        }

        /// <summary>
        /// Returns the curve voltage at a table position. When normalize is true, the whole curve
        /// is shifted down so its final row equals exactly 1.0.
        /// </summary>
        protected double GetVvalByTime(double time, bool normalize)
        {
            // Offset is the last row's Voltage minus 1.0, here 0.2248577. Subtracting it from both
            // interpolation endpoints shifts the line down without changing its slope, so the
            // final row normalizes to 1.0 and a row of 1.0 would become 0.7751423.
            var offset = _emuValues.Last().Voltage-1.0;
            // Starting at index 1 means there is always a row i - 1 to pair with. The loop stops
            // at the first row whose Time is at least the requested time, so an exact match
            // returns that row's value. A time below the second row's Time (including 0 at the
            // start of a run) interpolates rows 0 and 1, extending their line slightly below the
            // first row's time.
            var i = 1;
            for (; i < _emuValues.Length && _emuValues[i].Time < time; i++)
            {
                // The body is entered with the last index only when even the last row's Time is
                // below the requested time. In that case the value is clamped to the last row
                // instead of extending the line past the end of the table.
                if (i + 1 >= _emuValues.Length)
                { 
                    return _emuValues[i].Voltage - (normalize ? offset : 0.0);
                }
            }

            // Both endpoints get the same offset, so normalization is applied before interpolating
            // rather than after; the result is the same either way.
            var v0 = _emuValues[i - 1].Voltage - (normalize ? offset : 0.0);
            var v1 = _emuValues[i].Voltage - (normalize ? offset : 0.0);
            var val = Interpolate(_emuValues[i - 1].Time, v0, _emuValues[i].Time, v1, time);

            return val;
        }

        /// <summary>
        /// Current lookup works the same way as the voltage lookup, except there is no offset. Its
        /// result is the stored Amperes multiplier, which ChargeCurrent then scales.
        /// </summary>
        protected double GetIvalByTime(double time)
        {
            var i = 1;

            // A requested time below the second row's Time uses rows 0 and 1. A requested time
            // between two rows stops at the upper row.
            for (; i < _emuValues.Length && _emuValues[i].Time < time; i++)
            {
                if (i + 1 >= _emuValues.Length)
                {
                    // Past the table's end, the current is held at the final row's Amperes.
                    return _emuValues[i].Amperes;
                }
            }

            // Interpolates between the row just below the requested time and the first row at or
            // above it.
            var val = Interpolate(_emuValues[i - 1].Time, _emuValues[i - 1].Amperes,
                _emuValues[i].Time, _emuValues[i].Amperes, time);

            return val;
        }

        /// <summary>
        /// One table row: a position on the normalized time axis with the voltage and current
        /// multipliers at that point.
        /// </summary>
        private struct EmuData
        {
            public double Time;
            public double Voltage;
            public double Amperes;
        };
    }
}
