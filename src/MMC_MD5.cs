public class MMC_MD5
{
}
